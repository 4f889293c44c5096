/*
 * Checks the system parameters against the seeded database: the name/value lookup, fetching one or
 * all parameters, saving a changed value while an older copy is refused, and the rules on Value.
 * Each test reads fixed parameter IDs. The one test that writes puts the old value back in a
 * finally block.
 */
using System;
using System.Linq;
using Csla;
using Csla.Validation;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	[Collection("Database")]
	public class ParameterTests
	{
		[Fact]
		public void NameValueListHoldsEveryParameter()
		{
			SystemParameterNameValueList list = SystemParameterNameValueList.GetList();
			Assert.Equal("127.0.0.1", list.Value(1020));
			Assert.True(list.ContainsKey(510));
			// A missing key gives false here and a null value below, not an exception.
			Assert.False(list.ContainsKey(999));
			Assert.Null(list.Value(999));
		}

		[Fact]
		public void ParametersAreFetchedAllOrOne()
		{
			SystemParameters all = SystemParameters.GetList();
			Assert.Equal(21, all.Count);
			Assert.Equal("BatchExecuteEMailSender", SystemParameters.GetList(1030).Single().Name);
			SystemParameter sender = SystemParameter.GetObject(1030);
			Assert.Equal("adf@localhost", sender.Value);
			Assert.False(sender.IsNew);
		}

		[Fact]
		public void ChangedValueIsSavedAndAStaleCopyIsRefused()
		{
			SystemParameter parameter = SystemParameter.GetObject(701);
			// Both copies are read before either one saves, so stale still holds the row as it was
			// before the first save.
			SystemParameter stale = SystemParameter.GetObject(701);
			try
			{
				parameter.Value = "45000";
				parameter = parameter.Save();
				Assert.Equal("45000", SystemParameter.GetObject(701).Value);

				stale.Value = "1000";
				// The older copy's save fails at the data portal and leaves the row as the first
				// save wrote it.
				Assert.Throws<DataPortalException>(() => stale.Save());
				Assert.Equal("45000", Db.Scalar("SELECT Value FROM SystemParameter WHERE SystemParameterID = @p0", 701));
			}
			finally
			{
				// This runs even when an assertion fails, so the next run finds the same value.
				parameter.Value = "30000";
				parameter.Save();
			}
		}

		[Fact]
		public void ValueMustBeGivenAndAtMost250CharactersAndABooleanTrueOrFalse()
		{
			SystemParameter parameter = SystemParameter.GetObject(700);
			parameter.Value = new string('9', 251);
			Assert.False(parameter.IsValid);
			Assert.Throws<ValidationException>(() => parameter.Save());
			parameter.Value = "";
			Assert.False(parameter.IsValid);
			// "maybe" plus 245 nines is exactly 250 characters, the longest value allowed.
			// Parameter 700 has no pattern, so this text passes here, while parameter 1011 below
			// refuses "maybe".
			parameter.Value = "maybe" + new string('9', 245);
			Assert.True(parameter.IsValid);

			SystemParameter boolean = SystemParameter.GetObject(1011);
			boolean.Value = "maybe";
			Assert.False(boolean.IsValid);
			Assert.Contains("Value does not match the required pattern", Assert.Throws<ValidationException>(() => boolean.Save()).Message);
			boolean.Value = "True";
			Assert.True(boolean.IsValid);
		}
	}

	/// <summary>
	/// xUnit runs the classes of one collection one after another. Turning parallelization off also
	/// keeps this collection from running beside any other.
	/// </summary>
	[CollectionDefinition("Database", DisableParallelization = true)]
	public class DatabaseCollection
	{
	}
}

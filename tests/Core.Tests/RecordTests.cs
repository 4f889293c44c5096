/*
 * Adds, changes and deletes applications, audit controls and log controls, both through a single
 * item and through its list. Each change is checked by fetching again or by querying the table
 * directly. Every test removes what it added.
 */
using System;
using System.Linq;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>Applications, audit controls and log controls, through the item and the list.</summary>
	[Collection("Database")]
	public class RecordTests
	{
		[Fact]
		public void ApplicationIsAddedChangedAndDeletedThroughTheItem()
		{
			SystemApplication application = SystemApplication.NewObject();
			application.Name = "Reports";
			application.TargetURL = "~/Reports.aspx";
			application.SortOrder = 3;
			// Save returns a new object, so the reassignment keeps the copy that holds the ID the
			// database gave the new row.
			application = application.Save();
			int id = application.SystemApplicationID;
			Assert.True(id > 0);

			SystemApplication fetched = SystemApplication.GetObject(id);
			Assert.Equal("~/Reports.aspx", fetched.TargetURL);
			fetched.Active = true;
			fetched.Save();
			// GetList with an ID gives at most that one application, so Single reads back the
			// saved flag.
			Assert.True(SystemApplications.GetList(id).Single().Active);

			SystemApplication.DeleteObject(id);
			Assert.Empty(SystemApplications.GetList(id));
		}

		[Fact]
		public void ApplicationsAreAddedChangedAndDeletedThroughTheList()
		{
			SystemApplications list = SystemApplications.NewCollection();
			SystemApplication added = SystemApplication.NewObject();
			added.Name = "Batch";
			list.Add(added);
			list.Save();
			// The ID is read from the child object added before the list saved, so the test relies
			// on the list's save filling it in on that same object.
			int id = added.SystemApplicationID;

			list = SystemApplications.GetList();
			SystemApplication item = list.Single(a => a.SystemApplicationID == id);
			item.Description = "Batch jobs";
			list.Save();
			// A single row named Batch after the second save shows that the changed item was
			// updated, not inserted again.
			Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM SystemApplication WHERE Name = @p0", "Batch")));
			Assert.Equal("Batch jobs", SystemApplication.GetObject(id).Description);

			list = SystemApplications.GetList();
			list.Remove(list.Single(a => a.SystemApplicationID == id));
			// Removing an item from a fetched list and then saving the list deletes its row.
			list.Save();
			Assert.Empty(SystemApplications.GetList(id));
		}

		[Fact]
		public void AuditControlIsAddedChangedAndDeleted()
		{
			SystemAuditControl control = SystemAuditControl.NewObject();
			control.TableName = "Customer";
			control.AuditInsertIndicator = true;
			control.DaysToKeep = 30;
			control.Save();

			// An audit control is looked up by its table name.
			SystemAuditControl fetched = SystemAuditControl.GetObject("Customer");
			Assert.True(fetched.AuditInsertIndicator);
			fetched.DaysToKeep = 60;
			fetched.Save();

			SystemAuditControls list = SystemAuditControls.GetList();
			Assert.Equal(60, list.Single(c => c.TableName == "Customer").DaysToKeep);
			list.Remove(list.Single(c => c.TableName == "Customer"));
			list.Save();
			Assert.Empty(SystemAuditControls.GetList("Customer"));
		}

		[Fact]
		public void LogControlIsAddedFoundByEitherKeyAndDeleted()
		{
			SystemLogControl control = SystemLogControl.NewObject();
			control.StoredProcedureName = "pSystemParameterRead";
			// Saved as "SelectAll", the user name reads back as "All Users", and the fetch by that
			// display name below finds the row.
			control.UserName = "SelectAll";
			control.Save();
			SystemLogControl fetched = SystemLogControl.GetObject("pSystemParameterRead", "All Users");
			Assert.Equal("All Users", fetched.UserName);
			fetched.Save();
			// The list takes "SelectAll" where the item above took "All Users", and it finds the
			// same single row.
			Assert.Single(SystemLogControls.GetList("pSystemParameterRead", "SelectAll"));

			SystemLogControl.DeleteObject("pSystemParameterRead", "All Users");
			Assert.Empty(SystemLogControls.GetList("pSystemParameterRead", "SelectAll"));

			SystemLogControls list = SystemLogControls.GetList();
			SystemLogControl added = SystemLogControl.NewObject();
			added.StoredProcedureName = "pSystemApplicationRead";
			added.UserName = "reporter";
			list.Add(added);
			list.Save();
			// The test expects "SelectAll" in the procedure argument to find the row just added
			// for reporter.
			list = SystemLogControls.GetList("SelectAll", "reporter");
			Assert.Equal("pSystemApplicationRead", list.Single().StoredProcedureName);
			list.RemoveAt(0);
			list.Save();
			Assert.Empty(SystemLogControls.GetList("SelectAll", "reporter"));
		}
	}
}

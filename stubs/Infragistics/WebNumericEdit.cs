// Stand-in for the Infragistics numeric inputs (no registry serves them): a text input that posts
// back its number and keeps it across postbacks; Long mode rounds to a whole number, the currency
// input shows two decimals.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.WebDataInput
{
	public enum NumericDataMode { Double, Long }

	public class WebNumericEdit : WebControl, IPostBackDataHandler
	{
		public WebNumericEdit() : base(HtmlTextWriterTag.Input)
		{
		}

		public NumericDataMode DataMode
		{
			get { return ViewState["DataMode"] == null ? NumericDataMode.Double : (NumericDataMode)ViewState["DataMode"]; }
			set { ViewState["DataMode"] = value; }
		}

		/// <summary>The number, or null when the input is empty.</summary>
		public double? Value
		{
			get { return (double?)ViewState["Value"]; }
			set { ViewState["Value"] = value.HasValue && DataMode == NumericDataMode.Long ? Math.Round(value.Value) : value; }
		}

		protected virtual string Format(double value)
		{
			return value.ToString(CultureInfo.CurrentCulture);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, Value.HasValue ? Format(Value.Value) : "");
			writer.AddAttribute("inputmode", "decimal");
			base.AddAttributesToRender(writer);
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey].Trim();
			double number;
			double? posted = text.Length == 0 ? (double?)null
				: double.TryParse(text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out number) ? number : Value;
			double? old = Value;
			Value = posted;
			return old != Value;
		}

		public void RaisePostDataChangedEvent()
		{
		}
	}

	public class WebCurrencyEdit : WebNumericEdit
	{
		protected override string Format(double value)
		{
			return value.ToString("N2", CultureInfo.CurrentCulture);
		}
	}
}

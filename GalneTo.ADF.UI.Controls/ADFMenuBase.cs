/*
 * Defines an abstract Infragistics UltraWebMenu base that creates, per instance, a fixed set of
 * twenty-one menu Items and exposes each through a read-write property. It adds none of them to
 * Items; subclasses such as ADFMenu choose which to place and where. Several inherited menu
 * properties are redeclared only to attach designer attributes, and they forward reads and writes
 * straight to the base. SetDefaultMenuStyle applies a full look in code, and the constructor does
 * not call it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.WebUI.UltraWebNavigator;
using Infragistics.WebUI.Shared;

namespace GalneTo.ADF.UI.Controls
{
    public abstract class ADFMenuBase : UltraWebMenu
    {
        /// <summary>
        /// Backing fields for the twelve items declared first; each is filled in the constructor,
        /// and the property setters below let a page swap in a different Item before building the
        /// menu.
        /// </summary>
        private Item _File;
        private Item _Save;
        private Item _SaveAndClose;
        private Item _Close;
        private Item _System;
        private Item _SystemSettings;
        private Item _SystemMonitoring;
        private Item _SystemSecurity;
        private Item _Help;
        private Item _About;
        private Item _UserHelp;
        private Item _Contact;

        /// <summary>
        /// Backing fields for the nine items Home through ExportToPDF, each created with an image
        /// constant in the constructor.
        /// </summary>
        private Item _Home;
        private Item _Add;
        private Item _Open;
        private Item _Update;
        private Item _Delete;
        private Item _Refresh;
        private Item _Print;
        private Item _ExportToExcel;
		private Item _ExportToPDF;
        
        /// <summary>
        /// DefaultValue only tells the designer and serializer which value counts as default and
        /// does not set the property. Declared with new, so code holding an UltraWebMenu reference
        /// skips this declaration, though both reach the same base property.
        /// </summary>
        [DefaultValue(typeof(TextAlignment), "Center")]
        public new TextAlignment TopAligment
        {
            get { return base.TopAligment; }
            set { base.TopAligment = value; }
        }

        /// <summary>
        /// Only adds the designer default; the runtime value comes from the base control unless
        /// SetDefaultMenuStyle or a page assigns it.
        /// </summary>
        [DefaultValue(typeof(TopItemSpacing), "Compact")]
        public new TopItemSpacing TopItemSpacing
        {
            get { return base.TopItemSpacing; }
            set { base.TopItemSpacing = value; }
        }

        /// <summary>
        /// BorderStyle is virtual in WebControl, so this is an override rather than a hiding new
        /// declaration; it still only forwards to the base.
        /// </summary>
        [DefaultValue(typeof(BorderStyle), "None")]
        public override BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        /// <summary>
        /// Designer default true, the same value SetDefaultMenuStyle assigns.
        /// </summary>
        [DefaultValue(true)]
        public new bool EnhancedRendering
        {
            get { return base.EnhancedRendering; }
            set { base.EnhancedRendering = value; }
        }

        /// <summary>
        /// Designer default XPClient, the same style SetDefaultMenuStyle assigns.
        /// </summary>
        [DefaultValue(typeof(WebMenuStyle), "XPClient")]
        public new WebMenuStyle WebMenuStyle
        {
            get { return base.WebMenuStyle; }
            set { base.WebMenuStyle = value; }
        }

        /// <summary>
        /// WebColorConverter lets the designer read and write the color as a string such as
        /// #C1D2EE, which is how the DefaultValue here is given.
        /// </summary>
        [DefaultValue(typeof(System.Drawing.Color), "#C1D2EE"),
             TypeConverter(typeof(System.Web.UI.WebControls.WebColorConverter))]
        public override System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// UrlProperty marks the value as a URL for the designer's property editing.
        /// </summary>
        [DefaultValue("Images"),
            UrlProperty()]
        public new string ImageDirectory
        {
            get { return base.ImageDirectory; }
            set { base.ImageDirectory = value; }
        }

        /// <summary>
        /// File Item
        /// </summary>
        public Item FileItem
        {
            get { return _File; }
            set { _File = value; }
        }

        /// <summary>
        /// Save Item
        /// </summary>
        public Item SaveItem
        {
            get { return _Save; }
            set { _Save = value; }
        }

        /// <summary>
        /// Save and Close Item
        /// </summary>
        public Item SaveAndCloseItem
        {
            get { return _SaveAndClose; }
            set { _SaveAndClose = value; }
        }

        /// <summary>
        /// Close Item
        /// </summary>
        public Item CloseItem
        {
            get { return _Close; }
            set { _Close = value; }
        }

        /// <summary>
        /// System Item
        /// </summary>
        public Item SystemItem
        {
            get { return _System; }
            set { _System = value; }
        }

        /// <summary>
        /// System Settings Item
        /// </summary>
        public Item SystemSettingsItem
        {
            get { return _SystemSettings; }
            set { _SystemSettings = value; }
        }

        /// <summary>
        /// System Monitoring Item
        /// </summary>
        public Item SystemMonitoringItem
        {
            get { return _SystemMonitoring; }
            set { _SystemMonitoring = value; }
        }

        /// <summary>
        /// System Security Item
        /// </summary>
        public Item SystemSecurityItem
        {
            get { return _SystemSecurity; }
            set { _SystemSecurity = value; }
        }

        /// <summary>
        /// Help Item
        /// </summary>
        public Item HelpItem
        {
            get { return _Help; }
            set { _Help = value; }
        }

        /// <summary>
        /// About Item
        /// </summary>
        public Item AboutItem
        {
            get { return _About; }
            set { _About = value; }
        }

        /// <summary>
        /// User Help Item
        /// </summary>
        public Item UserHelpItem
        {
            get { return _UserHelp; }
            set { _UserHelp = value; }
        }

        /// <summary>
        /// Useful Contacts Item
        /// </summary>
        public Item ContactItem
        {
            get { return _Contact; }
            set { _Contact = value; }
        }

        /// <summary>
        /// Home Item
        /// </summary>
        public Item HomeItem
        {
            get { return _Home; }
            set { _Home = value; }
        }

        /// <summary>
        /// Add Item
        /// </summary>
        public Item AddItem
        {
            get { return _Add; }
            set { _Add = value; }
        }

        /// <summary>
        /// Open Item
        /// </summary>
        public Item OpenItem
        {
            get { return _Open; }
            set { _Open = value; }
        }

        /// <summary>
        /// Update Item
        /// </summary>
        public Item UpdateItem
        {
            get { return _Update; }
            set { _Update = value; }
        }

        /// <summary>
        /// Delete Item
        /// </summary>
        public Item DeleteItem
        {
            get { return _Delete; }
            set { _Delete = value; }
        }

        /// <summary>
        /// Refresh Item
        /// </summary>
        public Item RefreshItem
        {
            get { return _Refresh; }
            set { _Refresh = value; }
        }

        /// <summary>
        /// Print Item
        /// </summary>
        public Item PrintItem
        {
            get { return _Print; }
            set { _Print = value; }
        }

        /// <summary>
        /// Export to Excel Item
        /// </summary>
        public Item ExportToExcelItem
        {
            get { return _ExportToExcel; }
            set { _ExportToExcel = value; }
        }

		/// <summary>
		/// Export to PDF Item
		/// </summary>
		public Item ExportToPDFItem
		{
			get { return _ExportToPDF; }
			set { _ExportToPDF = value; }
		}

        /// <summary>
        /// Each menu instance gets its own Item objects, so changes made through one menu's
        /// properties do not reach another menu. Every item gets its display text, a tag string
        /// from ADFMenuTags, an image constant from ADFMenuConstants for twelve items or an empty
        /// string for the other nine, and two empty strings.
        /// </summary>
        public ADFMenuBase()
        {
            // Goes through the EnableViewState redeclared at the end of the class, which forwards
            // to the base property.
            this.EnableViewState = true;

            this._File = new Item("File", ADFMenuTags.FileTag.ToString(), "", "", "");
            this._Save = new Item("Save", ADFMenuTags.SaveTag.ToString(), ADFMenuConstants.SAVEIMAGE, "", "");
            this._SaveAndClose = new Item("Save and Close", ADFMenuTags.SaveAndCloseTag.ToString(), ADFMenuConstants.SAVEIMAGE, "", "");
            this._Close = new Item("Close", ADFMenuTags.CloseTag.ToString(), ADFMenuConstants.CLOSEIMAGE, "", "");
            this._Help = new Item("Help", ADFMenuTags.HelpTag.ToString(), "", "", "");
            this._About = new Item("About ...", ADFMenuTags.AboutTag.ToString(), "", "", "");

            // UserHelp reuses the display text Help, so it differs from HelpItem only by its tag.
            this._UserHelp = new Item("Help", ADFMenuTags.UserHelpTag.ToString(), "", "", "");
            this._Contact = new Item("Useful Contacts", ADFMenuTags.ContactTag.ToString(), "", "", "");

            this._Home = new Item("Home", ADFMenuTags.HomeTag.ToString(), ADFMenuConstants.HOMEIMAGE, "", "");
            this._Add = new Item("Add", ADFMenuTags.AddTag.ToString(), ADFMenuConstants.ADDIMAGE, "", "");
            this._Open = new Item("Open", ADFMenuTags.OpenTag.ToString(), ADFMenuConstants.OPENIMAGE, "", "");
            this._Update = new Item("Update", ADFMenuTags.UpdateTag.ToString(), ADFMenuConstants.UPDATEIMAGE, "", "");
            this._Delete = new Item("Delete", ADFMenuTags.DeleteTag.ToString(), ADFMenuConstants.DELETEIMAGE, "", "");
            this._Refresh = new Item("Refresh", ADFMenuTags.RefreshTag.ToString(), ADFMenuConstants.REFRESHIMAGE, "", "");
            this._Print = new Item("Print", ADFMenuTags.PrintTag.ToString(), ADFMenuConstants.PRINTIMAGE, "", "");
            this._ExportToExcel = new Item("Export to Excel", ADFMenuTags.ExportToExcelTag.ToString(), ADFMenuConstants.EXCELIMAGE, "", "");
            this._ExportToPDF = new Item("Export to PDF", ADFMenuTags.ExportToPDFTag.ToString(), ADFMenuConstants.PDFIMAGE, "", "");

            // The System group's four items are created here like the rest, and none is placed in
            // Items by this class.
            this._System = new Item("System", ADFMenuTags.System.ToString(), "", "", "");
            this._SystemMonitoring = new Item("Monitor", ADFMenuTags.SystemMonitoring.ToString(), "", "", "");
            this._SystemSettings = new Item("Settings", ADFMenuTags.SystemSettings.ToString(), "", "", "");
            this._SystemSecurity = new Item("Security", ADFMenuTags.SystemSecurity.ToString(), "", "", "");
        }

        /// <summary>
        /// Set up default menu style
        /// </summary>
        public void SetDefaultMenuStyle()
        {
            // Common
            this.TopItemSpacing = TopItemSpacing.Spacious;
            // These assignments go through the redeclared properties and so land on the base
            // menu's own settings.
            this.TopAligment = TextAlignment.Center;
            this.BorderStyle = BorderStyle.None;
            this.EnhancedRendering = true;
            this.WebMenuStyle = WebMenuStyle.XPClient;
            // Bar and IslandStyle backgrounds both use #C1D2EE, the value also given as the
            // BackColor designer default.
            this.BackColor = ColorHelper.HexToColor("#C1D2EE");
            this.ImageDirectory = "~/Images";

            // Special
            this.ItemStyle.Height = Unit.Pixel(21);
            
            //ExpandEffects
            this.ExpandEffects.ShadowColor = Color.Black;
            // Expanded submenus use the Fade effect with a black shadow.
            this.ExpandEffects.Type = ExpandEffectType.Fade;

            // TopSelectedStyle
            this.TopSelectedStyle.BackColor = Color.FloralWhite;
            // Selected top-level items get a 1px solid black frame and black text on FloralWhite.
            this.TopSelectedStyle.BorderColor = Color.Black;
            this.TopSelectedStyle.BorderStyle = BorderStyle.Solid;
            this.TopSelectedStyle.BorderWidth = new Unit("1px");
            this.TopSelectedStyle.ForeColor = Color.Black;

            //IslandStyle
            this.IslandStyle.BorderStyle = BorderStyle.Solid;
            // IslandStyle: 1px solid black border, hand cursor, black 8pt MS Sans Serif text on
            // the same #C1D2EE background as the bar.
            this.IslandStyle.Cursor = Cursors.Hand;
            this.IslandStyle.ForeColor = Color.Black;
            this.IslandStyle.BorderWidth = new Unit("1px");
            this.IslandStyle.BackColor = ColorHelper.HexToColor("#C1D2EE");
            this.IslandStyle.BorderColor = Color.Black;
            this.IslandStyle.Font.Name = "MS Sans Serif";
            this.IslandStyle.Font.Size = new FontUnit("8pt");

            // HoverItemStyle
            this.HoverItemStyle.BackColor = Color.FromArgb(237, 241, 213);
            // Hover uses background RGB 237,241,213 with border color RGB 72,86,115.
            this.HoverItemStyle.BorderColor = Color.FromArgb(72, 86, 115);
            // The int 0 converts implicitly to a zero-pixel Unit.
            this.HoverItemStyle.BorderWidth = 0;
        }

        /// <summary>
        /// Hides the inherited EnableViewState with a plain pass-through; the constructor sets it
        /// to true through this property.
        /// </summary>
        public new bool EnableViewState
        {
            get { return base.EnableViewState; }
            set { base.EnableViewState = value; }
        }
    }
}

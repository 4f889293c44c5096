/*
 * Extends the standard drop-down so that every DataBind, including the one that
 * DataBindCSLANameValueList triggers, can put a "SelectAll" item, a "NoSelection" item or both at
 * the top of the list. The two flags and the shared caption are kept in ViewState. NoSelection
 * reports whether nothing meaningful is picked, and DoClear from IADFControl moves the selection
 * back to the first item.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace GalneTo.ADF.UI.Controls
{
	/// <summary>
	/// This class is to provide additional functionality to the standard dropdown.
	/// </summary>
    [DefaultProperty("Text")]
    public class ADFDropDownList: DropDownList,IADFControl
    {
        public ADFDropDownList()
        {
        }

        #region Functions

        /// <summary>
        /// DataBind a ADF control compliant to a datasource.
        /// </summary>
        public void DataBindCSLANameValueList(object CSLASource)
        {
            // Goes through the overridden DataBind, so the optional default items are added after
            // the bound items.
            this.DataSource = CSLASource;
            DataBind();
        }


        #endregion

        #region Overridden methods

        [Bindable(true),
        Category("SelectAll"),
        DefaultValue("false"),
        Localizable(true),
        Description("Add a select all item in the list")]
        public bool AddSelectAll
        {
            get{ return(ViewState["SelectAll"]==null)? false: (bool)ViewState["SelectAll"];}
            set{ViewState["SelectAll"]=value;}
        }

        [Bindable(true),
        Category("SelectAll"),
        DefaultValue("false"),
        Localizable(true),
        Description("Add a select all item in the list")]
        public bool AddNoSelection
        {
            get{ return(ViewState["NoSelection"]==null)? false: (bool)ViewState["NoSelection"];}
            set{ViewState["NoSelection"]=value;}
        }

        [Bindable(true),
        Category("DefaultOptionText"),
        DefaultValue("<All>"),
        Localizable(true),
        Description("Displays the specified text as the default option")]
        public string DefaultOptionText
        {
            // Unset gives empty. AddDefaultItems then falls back to "<All>" for SelectAll and to a
            // single space for NoSelection.
            get{ return(ViewState["DefaultOptionText"]==null)? string.Empty : ViewState["DefaultOptionText"].ToString() ;}
            set{ViewState["DefaultOptionText"]=value;}
        }

        public bool NoSelection
        {
            // The null checks run before SelectedItem.Value is read. A real item counts as no
            // selection only when it is the NoSelection entry and AddNoSelection is on.
            get{ return this.SelectedIndex==-1 || this.SelectedItem==null || (AddNoSelection==true && this.SelectedItem.Value=="NoSelection");}
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Overridden method to add select all and no selection item in the list.
        /// </summary>
        public override void DataBind()
        {
            // Base binding clears Items unless AppendDataBoundItems is set, so the default items
            // must be inserted after it or they would be lost.
            base.DataBind();
            AddDefaultItems();
        }


        /// <summary>
        /// Function to add select all or no selection item in the ddl.
        /// </summary>
        private void AddDefaultItems()
        {
            // Each item is inserted only if its value is not already in the list, so repeated
            // binds keep one copy. With both flags on, SelectAll goes in at index 0 first and
            // NoSelection is then inserted above it, giving [" ", "<All>", bound items...]. When
            // DefaultOptionText is set, it labels both items.
            if(AddSelectAll ==true)
            {
                if(Items.FindByValue("SelectAll")==null)
                {
                    if(DefaultOptionText.Equals(string.Empty))
                    {
                        this.Items.Insert(0, new ListItem("<All>","SelectAll"));
                    }
                    else
                    {
                        this.Items.Insert(0, new ListItem(DefaultOptionText,"SelectAll"));
                    }
                }
            }
            if(AddNoSelection ==true)
            {
                if(Items.FindByValue("NoSelection")==null)
                {
                    if(DefaultOptionText.Equals(string.Empty))
                    {
                        this.Items.Insert(0, new ListItem(" ","NoSelection"));
                    }
                    else
                    {
                        this.Items.Insert(0, new ListItem(DefaultOptionText,"NoSelection"));
                    }
                }
            }
        }

        #endregion

        #region IADFControl Members

        public void DoClear()
        {
            // Selects index 0. That is the NoSelection item when that flag is on, otherwise
            // SelectAll if that flag is on, otherwise the first bound item. An empty list without
            // AddNoSelection is left alone.
            if (AddNoSelection == true || this.Items.Count>0)
                this.SelectedIndex = 0;
        }

        #endregion
    }
}

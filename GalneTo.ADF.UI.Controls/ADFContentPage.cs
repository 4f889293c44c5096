/*
 * Abstract base page whose toolbar actions come in pairs: a CanX property says whether the action
 * is offered, and a DoX method performs it. By default only Home is offered, and it redirects to
 * the configured website home page. Every other Can property returns false and every other Do
 * method throws. A derived page that enables an action must therefore override both members of
 * that pair. Derived pages must also supply their breadcrumbs and a header label.
 */
using System;
using System.Web;
using System.Web.UI;
using GalneTo.ADF.Core;

namespace GalneTo.ADF.UI.Controls
{
    public abstract class ADFContentPage : Page
    {
        #region Abstract

        /// <summary>
        /// Each concrete page builds its own breadcrumb trail; the base class provides none.
        /// </summary>
        public abstract void CreateBreadCrumbs();
        public abstract string PageHeaderLabel { get; }

        #endregion

        #region Special Action

        /// <summary>
        /// The base version throws a plain Exception, so only pages that override it can be
        /// cleared.
        /// </summary>
        public virtual void DoClear()
        {
            throw new Exception("Not coded");
        }

        #endregion

        #region Standard Toolbar Actions

        /// <summary>
        /// The only action that is enabled without an override.
        /// </summary>
        public virtual bool CanHome
        {
            get { return true;  }
        }
        /// <summary>
        /// Response.Redirect ends the current response, so any code placed after base.DoHome() in
        /// an override does not run.
        /// </summary>
        public virtual void DoHome()
        {
            Response.Redirect(GlobalConfigurationSettings.WebsiteHomePage);
        }

        /// <summary>
        /// Paired with DoAdd, which throws unless it is overridden; override the two together.
        /// </summary>
        public virtual bool CanAdd
        {
            get { return false; }
        }
        public virtual void DoAdd()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanOpen
        {
            get { return false; }
        }
        public virtual void DoOpen()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanUpdate
        {
            get { return false; }
        }
        public virtual void DoUpdate()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanDelete
        {
            get { return false; }
        }
        public virtual void DoDelete()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanSave
        {
            get { return false; }
        }
        public virtual void DoSave()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanRefresh
        {
            get { return false; }
        }
        public virtual void DoRefresh()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanClose
        {
            get { return false; }
        }
        public virtual void DoClose()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanPrint
        {
            get { return false; }
        }
        public virtual void DoPrint()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanExportToExcel
        {
            get { return false; }
        }
        public virtual void DoExportToExcel()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        public virtual bool CanExportToPDF
        {
            get { return false; }
        }
        public virtual void DoExportToPDF()
        {
            throw new NotImplementedException("Method not implemented.");
        }

        #endregion
                
        #region Properties

        /// <summary>
        /// Returns false unless a derived page overrides it; nothing in this class reads it.
        /// </summary>
        public virtual bool UsePostBackTrigger
        {
            get { return false; }
        }

        #endregion
    }
}

using System.Web.UI;

// The scripts and images that the controls hand to the browser.
[assembly: WebResource("GalneTo.CRR.Controls.Resources.FilterChanged.js", "text/javascript")]
[assembly: WebResource("GalneTo.CRR.Controls.Resources.FilterChanged.gif", "image/gif")]
[assembly: WebResource("GalneTo.CRR.Controls.Resources.WarningIcon.GIF", "image/gif")]
[assembly: WebResource("GalneTo.CRR.Controls.Resources.textArea.js", "text/javascript")]
[assembly: WebResource("GalneTo.CRR.Controls.Resources.recycle-bin.gif", "image/gif")]
[assembly: WebResource("GalneTo.CRR.Controls.Resources.dragdrop.htc", "text/x-component")]

// ViewReportButton: while the report is fetched, a box with the page's title, the wait message
// and a searching image stands over the page.
function ShowMessage(message, title) {
    var box = document.createElement('div');
    box.id = 'viewReportWait';
    box.style.cssText = 'position:absolute;top:40%;left:40%;padding:12px;border:1px solid #466094;background-color:#ffffff;z-index:1000;';
    box.innerHTML = '<b></b><br /><img src="Images/searching.gif" alt="" /> <span></span>';
    box.firstChild.appendChild(document.createTextNode(title));
    box.lastChild.appendChild(document.createTextNode(message));
    document.body.appendChild(box);
    return true;
}

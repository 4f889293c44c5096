// FilterChangedMessageBox: the warning stays hidden until showFilterMessage() is called, then
// stands at the element "msgboxPlaceholder" when the page has one.
window.addEventListener('load', function () {
    var box = document.getElementById('filterChangedWarning');
    if (box) box.style.display = 'none';
});

function showFilterMessage() {
    var box = document.getElementById('filterChangedWarning');
    var place = document.getElementById('msgboxPlaceholder');
    if (place) {
        box.style.left = place.offsetLeft + 'px';
        box.style.top = place.offsetTop + 'px';
    }
    box.style.display = 'block';
}

// TextArea: keeps a multi-line text box within its maxLength and shows how many characters
// remain in the label whose id is given.
function textAreaLimit(element) {
    return parseInt(element.getAttribute('maxLength'), 10);
}

function doKeyPress(element) {
    if (element.value.length >= textAreaLimit(element) && window.event)
        window.event.returnValue = false;
}

function doKeyUp(element, labelId) {
    var limit = textAreaLimit(element);
    if (element.value.length > limit)
        element.value = element.value.substring(0, limit);
    document.getElementById(labelId).innerHTML = limit - element.value.length;
}

function doPaste(element) {
    window.setTimeout(function () {
        var limit = textAreaLimit(element);
        if (element.value.length > limit)
            element.value = element.value.substring(0, limit);
    }, 0);
}

function doBeforePaste(element) {
    return true;
}

// Shared by every admin page: links call iurl() to go, itip() to confirm first.
function igoto() { }
function iurl(url) { window.location.href = url; }
function itip(message, url) { if (confirm(message)) { window.location.href = url; } }
// Collects the checked boxes named "ids" into a comma list for a delete or flag link.
function iids() { var a = [], c = document.getElementsByName("ids"); for (var i = 0; i < c.length; i++) { if (c[i].checked) a.push(c[i].value); } return a.join(","); }

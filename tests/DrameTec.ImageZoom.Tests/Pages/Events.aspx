<%@ Page Language="C#" %>
<html>
<head runat="server"><title>Events</title></head>
<body>
<form runat="server">
    <iz:ImageZoom ID="Single" runat="server" ImageUrl="~/images/photo01.png" OnBeforeImageClick="beforeImageClick"
                  OnImageClick="imageClick" OnBeforeZoomIn="beforeZoomIn" OnZoomIn="zoomIn" OnBeforeCloseButtonClick="beforeClose"
                  OnCloseButtonClick="close" OnBeforeBackgroundClick="beforeBackground" OnBackgroundClick="background"
                  OnBeforeBigImageClick="beforeBig" OnBigImageClick="big" OnBeforeZoomOut="beforeZoomOut" OnZoomOut="zoomOut" />
</form>
<pre id="result"></pre>
<script>
    // Each client event logs its name; a name in refuse returns false. Each step writes the log and whether the image is open.
    var log = [], lines = [], refuse = {};
    'beforeImageClick imageClick beforeZoomIn zoomIn beforeClose close beforeBackground background beforeBig big beforeZoomOut zoomOut'
        .split(' ').forEach(function (n) { window[n] = function (id) { log.push(n + ' ' + id); return !refuse[n]; }; });
    function $(q) { return document.querySelector(q); }
    function step(click, refused, then) {
        refuse = refused;
        log = [];
        $(click).click();
        setTimeout(function () { lines.push(log.join(',') + '|open ' + !!$('.oizView')); then(); }, 1000);
    }
    window.onload = function () {
        step('#Single_ImageZoom', {beforeImageClick: 1}, function () {
            step('#Single_ImageZoom', {}, function () {
                step('.oizClose', {beforeClose: 1}, function () {
                    step('.oizZoomModeBg', {beforeZoomOut: 1}, function () {
                        step('.oizBigImage', {}, function () { $('#result').textContent = lines.join('\n'); });
                    });
                });
            });
        });
    };
</script>
</body>
</html>

<%@ Page Language="C#" %>
<html>
<head runat="server"><title>Zoom</title></head>
<body>
<form runat="server">
    <iz:ImageZoom ID="Single" runat="server" ImageUrl="~/images/photo01.png" BigImageUrl="~/images/photo02.png"
                  BigImageWidth="300" BigImageHeight="200" Description="Big photo" WatermarkText="Marked" />
    <iz:ImageZoom ID="Gallery" runat="server" ImageUrl="~/images" PageSize="3" BigImageSize="Actual" />
    <iz:ImageZoom ID="Refused" runat="server" ImageUrl="~/images/photo03.png" OnBeforeZoomIn="refuse" />
    <iz:ImageZoom ID="Relative" runat="server" ImageUrl="~/images/photo04.png" Position="RELATIVE" RelativeLeft="30"
                  RelativeTop="20" BackgroundOpacity="40" zIndex="500" ShowLoading="false" />
</form>
<pre id="result"></pre>
<script>
    // Clicks through the zoom as a user does and writes what it sees as lines of name=value.
    var lines = [];
    function refuse(id) { lines.push('refused=' + id); return false; }
    function $(q) { return document.querySelector(q); }
    function when(test, then) { var n = 0; (function poll() { if (test() || ++n > 200) then(); else setTimeout(poll, 50); })(); }
    function big(name) {
        var r = $('.oizBigImage').getBoundingClientRect();
        lines.push(name + '=' + $('.oizBigImage').src.replace(/.*\//, '') + ' ' + r.width + 'x' + r.height + ' centre ' +
            Math.round(r.left + r.width / 2 - innerWidth / 2) + ',' + Math.round(r.top + r.height / 2 - innerHeight / 2));
    }
    window.onload = function () {
        $('#Single_ImageZoom').click();
        when(function () { return $('.oizClose'); }, function () {
            big('single');
            lines.push('view=' + $('.oizView').className + '|' + $('.oizDescription').textContent + '|' +
                $('.oizWatermark').textContent + '|next ' + !!$('.oizNext'));
            $('.oizClose').click();
            when(function () { return !$('.oizView'); }, function () {
                lines.push('closed=' + !$('.oizView'));
                document.getElementById(Gallery_ImageZoomEntries[0]).click();
                when(function () { return $('.oizNext'); }, function () {
                    $('.oizNext').click();
                    when(function () { return $('.oizClose'); }, function () {
                        big('next');
                        lines.push('second=' + document.getElementById(Gallery_ImageZoomEntries[1]).src.replace(/.*\//, ''));
                        $('.oizBigImage').click();
                        when(function () { return !$('.oizView'); }, function () {
                            $('#Refused_ImageZoom').click();
                            setTimeout(function () {
                                lines.push('after refusal=' + !!$('.oizView'));
                                $('#Relative_ImageZoom').click();
                                when(function () { return $('.oizClose'); }, function () {
                                    var t = $('#Relative_ImageZoom').getBoundingClientRect(), r = $('.oizBigImage').getBoundingClientRect();
                                    var bg = getComputedStyle($('.oizZoomModeBg')), box = getComputedStyle($('.oizBox'));
                                    lines.push('relative=' + Math.round(r.left - t.left) + ',' + Math.round(r.top - t.top) + ' ' + r.width + 'x' + r.height +
                                        ' background ' + bg.opacity + ' ' + bg.zIndex + ' image ' + box.zIndex);
                                    $('#result').textContent = lines.join('\n');
                                });
                            }, 500);
                        });
                    });
                });
            });
        });
    };
</script>
</body>
</html>

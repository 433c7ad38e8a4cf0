<%@ Page Language="C#" %>
<html>
<head runat="server"><title>Callback</title></head>
<body>
<form runat="server">
    <asp:ScriptManager ID="Scripts" runat="server" />
    <iz:ImageZoom ID="Paged" runat="server" ImageUrl="~/images" PageSize="5" CallbackMode="true" />
    <iz:ImageZoom ID="Second" runat="server" ImageUrl="~/images" PageSize="5" CallbackMode="true" />
</form>
<pre id="result"></pre>
<script>
    // Pages the callback gallery as a user does and writes what it sees as lines of name=value.
    var lines = [];
    sessionStorage.loads = (+sessionStorage.loads || 0) + 1;
    function $(q) { return document.querySelector(q); }
    function when(test, then) { var n = 0; (function poll() { if (test() || ++n > 200) then(); else setTimeout(poll, 50); })(); }
    function seen(name) {
        var thumbs = document.querySelectorAll('#Paged__izGC img');
        lines.push(name + '=' + thumbs.length + ' ' + thumbs[0].id + ' ' + thumbs[0].width + '|' +
            $('[id$=_PageData]').textContent.trim() + '|' + $('#Paged__pgIndex').value);
    }
    window.onload = function () {
        $('[id$=_Next]').click();
        when(function () { return $('#Paged_ImageZoomEntry20'); }, function () {
            seen('next');
            $('[id$=_Pager] [id$=_3]').click();
            when(function () { return $('#Paged_ImageZoomEntry30'); }, function () {
                seen('page 3');
                $('#Paged_ImageZoomEntry31').click();
                when(function () { return $('.oizClose'); }, function () {
                    lines.push('zoomed=' + $('.oizBigImage').src.replace(/.*\//, ''));
                    $('.oizClose').click();
                    var sizes = $('[id$=_PageSizeSelector]');
                    sizes.value = '10';
                    sizes.dispatchEvent(new Event('change'));
                    when(function () { return document.querySelectorAll('#Paged__izGC img').length == 10; }, function () {
                        seen('page size');
                        Paged.page('x');
                        when(function () { return $('.oizCallbackError'); }, function () {
                            lines.push('error shown=' + !!$('.oizCallbackError').textContent);
                            lines.push('loads=' + sessionStorage.loads);
                            $('#result').textContent = lines.join('\n');
                        });
                    });
                });
            });
        });
    };
</script>
</body>
</html>

// 各页共用：向处理程序提交表单、读取 ['a','b'] 形式的应答、分页
function $(id) { return document.getElementById(id); }

function postForm(url, data, callback) {
    var xhr = new XMLHttpRequest();
    xhr.open('POST', url, true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded; charset=UTF-8');
    xhr.onreadystatechange = function () {
        if (xhr.readyState == 4) callback(xhr.responseText, xhr.status);
    };
    var parts = [];
    for (var key in data) parts.push(encodeURIComponent(key) + '=' + encodeURIComponent(data[key]));
    xhr.send(parts.join('&'));
}

// The handlers answer with JavaScript array literals in single quotes, e.g. ['done', '导入成功'].
function parseArray(text) {
    return new Function('return ' + text + ';')();
}

// Answers of the paged lists: "[rows]|recordCount".
function parsePaged(text) {
    var i = text.lastIndexOf('|');
    return { rows: parseArray(text.substring(0, i)), count: parseInt(text.substring(i + 1), 10) };
}

function pager(el, pageIndex, pageSize, count, go) {
    var pages = Math.max(1, Math.ceil(count / pageSize));
    el.innerHTML = '共 ' + count + ' 条，第 ' + pageIndex + '/' + pages + ' 页 ';
    function link(text, index) {
        var a = document.createElement('a');
        a.href = 'javascript:void(0)';
        a.innerHTML = text;
        a.onclick = function () { go(index); };
        el.appendChild(a);
        el.appendChild(document.createTextNode(' '));
    }
    if (pageIndex > 1) link('上一页', pageIndex - 1);
    if (pageIndex < pages) link('下一页', pageIndex + 1);
}

/*
 * CyveNo page helpers (plain JS, no libraries). Calls the API with the merchant and user headers taken from the
 * page's globals mc and sui, fills tables from API replies, posts fields as JSON and shows the reply's message
 * in the page's message area (<div id="msg">).
 */
function showMessage(title, message, ok) {
    var el = document.getElementById('msg');
    if (!el) { alert((title ? title + ': ' : '') + message); return; }
    el.textContent = (title ? title + ': ' : '') + (message == null ? '' : message);
    el.className = ok ? 'msg msg-ok' : 'msg msg-error';
    el.style.color = ok ? 'green' : 'darkred';
}

function qs(params) {
    var parts = [];
    for (var k in params) {
        if (params[k] !== undefined && params[k] !== null) parts.push(encodeURIComponent(k) + '=' + encodeURIComponent(params[k]));
    }
    return parts.length ? '?' + parts.join('&') : '';
}

function api(method, url, body, extraHeaders) {
    var headers = { 'Tss-Merchant': typeof mc !== 'undefined' && mc !== null ? mc : '' };
    if (typeof sui !== 'undefined' && sui !== null) headers['Tss-SerUI'] = JSON.stringify(sui);
    if (body !== undefined && body !== null && !(body instanceof FormData)) {
        headers['Content-Type'] = 'application/json';
        body = JSON.stringify(body);
    }
    for (var k in extraHeaders || {}) {
        var v = extraHeaders[k];
        headers[k] = typeof v === 'string' ? v : JSON.stringify(v);
    }
    return fetch(url, { method: method, headers: headers, body: body, credentials: 'same-origin' })
        .then(function (r) {
            return r.text().then(function (text) {
                var data = text;
                try { data = text ? JSON.parse(text) : null; } catch (e) { }
                if (!r.ok) {
                    var m = data && data.Message ? data.Message : (typeof data === 'string' && data ? data : r.statusText);
                    showMessage('Error ' + r.status, m, false);
                    return new Promise(function () { }); // the message is shown; the caller's next step doesn't run
                }
                return data;
            });
        });
}

function rowsOf(reply) {
    if (Array.isArray(reply)) return reply;
    if (reply && Array.isArray(reply.data)) return reply.data;
    if (reply && Array.isArray(reply.ResponseObject)) return reply.ResponseObject;
    if (reply && reply.ResponseObject) return [reply.ResponseObject];
    return [];
}

// Fills <table id=tableId> from a list; actions(row) may give {label: href or function(row)} for a last column.
function fillTable(tableId, list, actions) {
    var t = document.getElementById(tableId);
    t.innerHTML = '';
    if (!list.length) { t.insertRow().insertCell().textContent = 'No records found'; return list; }
    var cols = Object.keys(list[0]).filter(function (k) { return list[0][k] === null || typeof list[0][k] !== 'object'; });
    var head = t.createTHead().insertRow();
    cols.concat(actions ? [''] : []).forEach(function (c) {
        var th = document.createElement('th'); th.textContent = c; head.appendChild(th);
    });
    var tbody = t.createTBody();
    list.forEach(function (row) {
        var tr = tbody.insertRow();
        cols.forEach(function (c) { tr.insertCell().textContent = row[c] === null || row[c] === undefined ? '' : row[c]; });
        if (!actions) return;
        var td = tr.insertCell(), acts = actions(row) || {};
        Object.keys(acts).forEach(function (label) {
            var a = acts[label], el;
            if (typeof a === 'function') {
                el = document.createElement('button');
                el.type = 'button';
                el.onclick = function () { a(row); };
            } else {
                el = document.createElement('a');
                el.href = a;
            }
            el.textContent = label;
            td.appendChild(el);
            td.appendChild(document.createTextNode(' '));
        });
    });
    return list;
}

function grid(tableId, url, actions) {
    return api('GET', url).then(function (reply) {
        if (reply && reply.Status === false && reply.StatusMessage) showMessage(null, reply.StatusMessage, false);
        return fillTable(tableId, rowsOf(reply), actions);
    });
}

// Fills <select id=selectId> with options from a list of {Name, Value} (or the given keys).
function fillSelect(selectId, list, textKey, valueKey, selected) {
    var s = document.getElementById(selectId);
    s.innerHTML = '';
    (list || []).forEach(function (x) {
        var o = new Option(x[textKey || 'Name'], x[valueKey || 'Value']);
        if (selected !== undefined && String(o.value) === String(selected)) o.selected = true;
        s.add(o);
    });
}

// Field values of the elements with a name inside the element formId (a <div>: pages sit in one server form).
// Checkboxes give booleans, number inputs and data-num selects give numbers, "true"/"false" give booleans.
function formValues(formId) {
    var data = {};
    document.getElementById(formId).querySelectorAll('[name]').forEach(function (el) {
        var num = el.type === 'number' || el.hasAttribute('data-num');
        var conv = function (v) { return num ? (v === '' ? null : Number(v)) : (v === 'true' ? true : v === 'false' ? false : v); };
        if (el.type === 'checkbox') data[el.name] = el.checked;
        else if (el.type === 'file') return;
        else if (el.multiple) data[el.name] = Array.prototype.map.call(el.selectedOptions, function (o) { return conv(o.value); });
        else data[el.name] = conv(el.value);
    });
    return data;
}

// Posts the fields of formId as JSON (map(data) may reshape them) and shows the reply's StatusMessage.
function postForm(formId, url, map, extraHeaders) {
    var data = formValues(formId);
    return api('POST', url, map ? map(data) : data, extraHeaders).then(function (r) {
        var ok = !r || r.Status === undefined || r.Status === true;
        showMessage(null, r && r.StatusMessage !== undefined ? r.StatusMessage : JSON.stringify(r), ok);
        return r;
    });
}

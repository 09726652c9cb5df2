// Functions the app's components call through IJSRuntime, each in its plainest working form.

// Toasts: a message box that fades out after the timeout.
function toast(kind, title, timeout) {
    let box = document.getElementById('toast-container');
    if (!box) { box = document.createElement('div'); box.id = 'toast-container'; document.body.appendChild(box); }
    const item = document.createElement('div');
    item.className = 'app-toast app-toast-' + kind;
    item.textContent = title;
    box.appendChild(item);
    setTimeout(() => { item.classList.add('fade-out'); setTimeout(() => item.remove(), 500); }, timeout || 5000);
}
window.showSuccess = (title, timeout) => toast('success', title, timeout);
window.showWarning = (title, timeout) => toast('warning', title, timeout);
window.showError = (title, timeout) => toast('error', title, timeout);
window.showInfo = (title, timeout) => toast('info', title, timeout);

window.hideAlertContainer = id => { const e = document.getElementById(id); if (e) e.style.display = 'none'; };
window.showAlertContainer = id => { const e = document.getElementById(id); if (e) e.style.display = ''; };

// Dragging the child dialog by mouse or touch; the parent is the backdrop it moves within.
window.makeDraggable = (childId, parentId) => {
    const child = document.getElementById(childId);
    if (!child || child.dataset.draggable) return;
    child.dataset.draggable = '1';
    let start = null;
    const point = e => e.touches ? e.touches[0] : e;
    const down = e => {
        if (e.target.closest('input, textarea, select, button, a, [contenteditable]')) return;
        const p = point(e), r = child.getBoundingClientRect();
        start = { x: p.clientX - r.left, y: p.clientY - r.top };
    };
    const move = e => {
        if (!start) return;
        const p = point(e);
        child.style.transform = 'none';
        child.style.left = (p.clientX - start.x) + 'px';
        child.style.top = (p.clientY - start.y) + 'px';
    };
    child.addEventListener('mousedown', down);
    child.addEventListener('touchstart', down);
    document.addEventListener('mousemove', move);
    document.addEventListener('touchmove', move);
    document.addEventListener('mouseup', () => start = null);
    document.addEventListener('touchend', () => start = null);
};

window.isMobileDevice = () => /Android|iPhone|iPad|iPod|Mobi/i.test(navigator.userAgent);
window.getScreenWidth = () => window.innerWidth;
window.calculatePageSize = () => Math.max(5, Math.floor((window.innerHeight - 250) / 40));

// Focus moves to the next input that takes part in keyboard navigation.
window.moveFocus = () => {
    const inputs = [...document.querySelectorAll('[id="input_focus_move"]')].filter(e => !e.disabled && e.offsetParent);
    const next = inputs[inputs.indexOf(document.activeElement) + 1];
    if (next) next.focus();
};
window.setInputSelect = input => input && input.select && input.select();
window.setInputValue = (input, value) => { if (input) input.value = value ?? ''; };
window.scrollView = index => {
    const items = document.querySelectorAll('.scroll-container li:not(.dropdown-header)');
    if (items[index]) items[index].scrollIntoView({ block: 'nearest' });
};
window.scrollToBottom = id => { const e = document.getElementById(id); if (e) e.scrollTop = e.scrollHeight; };
window.redirectToNewTab = url => window.open(url, '_blank');
window.submitPaymentForm = id => document.getElementById(id)?.submit();

// A click outside the component's own elements calls back its .NET method.
function onOutsideClick(dotnet, method, selector) {
    document.addEventListener('click', e => {
        if (!e.target.isConnected || e.target.closest(selector)) return;
        dotnet.invokeMethodAsync(method).catch(() => { });
    });
}
window.registerDropdownComponent = dotnet => onOutsideClick(dotnet, 'HideDropdown', '.dropdownContainer, [id="input_focus_move"], .clear-icon');
// The "+" toggle (a round span holding the plus icon) opens the list, so its click is no outside click.
window.registerMultiDropdownComponent = dotnet => onOutsideClick(dotnet, 'HideDropdown', '.multiDropdownContainer, [id="input_focus_move"], .rounded-circle:has(> .fa-plus)');
window.registerDatePickerComponent = dotnet => onOutsideClick(dotnet, 'HideCalendar', '.datepicker-container, .input-group');
window.registerDateRangePickerComponent = dotnet => onOutsideClick(dotnet, 'CancelDateRange', '.date-range-picker-container, .input-group');
window.registerDateComponent = window.registerDatePickerComponent;
window.registerDateRangeComponent = window.registerDateRangePickerComponent;
window.registerGlobalSearchComponent = dotnet => onOutsideClick(dotnet, 'HideListView', '#listView, .GlobalSearchTextBoxContainer');
window.registerColorPickerComponent = dotnet => onOutsideClick(dotnet, 'HideColorPickerPanelMenu', '.color_picker_container, #colorPicker, .input-group');
window.registerNotesBladeComponent = dotnet => onOutsideClick(dotnet, 'HideBladeNote', '#bladeNote');

// Keyboard shortcuts are reported as "Ctrl+Shift+K", the form the shortcut service registers.
let shortcutHandler = null;
window.registerShortcuts = dotnet => {
    window.unregisterShortcuts();
    shortcutHandler = e => {
        if (!e.ctrlKey && !e.altKey && !/^F\d+$/.test(e.key)) return;
        const keys = [e.ctrlKey && 'Ctrl', e.altKey && 'Alt', e.shiftKey && 'Shift', e.key.length === 1 ? e.key.toUpperCase() : e.key].filter(Boolean).join('+');
        dotnet.invokeMethodAsync('OnShortcutPressedAsync', keys).catch(() => { });
    };
    document.addEventListener('keydown', shortcutHandler);
};
window.unregisterShortcuts = () => { if (shortcutHandler) document.removeEventListener('keydown', shortcutHandler); shortcutHandler = null; };

// Charts: bars, lines or pie slices drawn on a canvas from a chart.js-shaped configuration.
window.displayChart = (config, id) => {
    let canvas = document.getElementById(id);
    if (!canvas) return;
    if (canvas.tagName !== 'CANVAS') { canvas.innerHTML = '<canvas></canvas>'; canvas = canvas.firstChild; }
    canvas.width = canvas.parentElement.clientWidth || 400; canvas.height = 250;
    const ctx = canvas.getContext('2d'), data = config?.data || {}, labels = data.labels || [], sets = data.datasets || [];
    const colors = ['#4464AB', '#E67E22', '#27AE60', '#C0392B', '#8E44AD', '#16A085'];
    ctx.clearRect(0, 0, canvas.width, canvas.height);
    const type = (config?.type || 'bar').toLowerCase();
    if (type === 'pie' || type === 'doughnut') {
        const values = (sets[0]?.data || []).map(Number), total = values.reduce((a, b) => a + b, 0) || 1;
        const r = Math.max(10, Math.min(canvas.width, canvas.height - 18 * values.length) / 2 - 5), cx = canvas.width / 2, cy = r + 5;
        let angle = -Math.PI / 2;
        values.forEach((v, i) => {
            ctx.beginPath(); ctx.moveTo(cx, cy); ctx.fillStyle = colors[i % colors.length];
            ctx.arc(cx, cy, r, angle, angle += 2 * Math.PI * v / total); ctx.fill();
            ctx.fillRect(cx - r, 2 * r + 15 + i * 18, 12, 12); ctx.fillStyle = '#000'; ctx.fillText(`${labels[i] ?? ''}: ${v}`, cx - r + 18, 2 * r + 25 + i * 18);
        });
        if (type === 'doughnut') { ctx.globalCompositeOperation = 'destination-out'; ctx.beginPath(); ctx.arc(cx, cy, r / 2, 0, 2 * Math.PI); ctx.fill(); ctx.globalCompositeOperation = 'source-over'; }
        return;
    }
    const max = Math.max(1, ...sets.flatMap(s => (s.data || []).map(Number))), w = canvas.width - 40, h = canvas.height - 40, step = w / Math.max(1, labels.length);
    ctx.fillStyle = '#000';
    labels.forEach((l, i) => ctx.fillText(String(l).slice(0, 10), 30 + i * step, canvas.height - 10));
    sets.forEach((s, k) => {
        ctx.fillStyle = ctx.strokeStyle = colors[k % colors.length]; ctx.beginPath();
        (s.data || []).map(Number).forEach((v, i) => {
            const x = 30 + i * step, y = 10 + h - v / max * h;
            if (type === 'line') { i ? ctx.lineTo(x + step / 2, y) : ctx.moveTo(x + step / 2, y); }
            else { const bw = step * 0.8 / sets.length; ctx.fillRect(x + k * bw, y, bw, 10 + h - y); }
        });
        if (type === 'line') ctx.stroke();
    });
};

window.loadHighlighter = () => document.querySelectorAll('pre code').forEach(e => e.style.whiteSpace = 'pre');

// Camera and image cropping: the image sits on canvas#canvas; cropping keeps the centre at the aspect ratio.
window.startVideo = async (id, width, height, front) => {
    const video = document.getElementById(id);
    video.srcObject = await navigator.mediaDevices.getUserMedia({ video: { width, height, facingMode: front ? 'user' : 'environment' } });
    await video.play();
};
window.stopVideo = id => {
    const video = document.getElementById(id);
    video?.srcObject?.getTracks().forEach(t => t.stop());
    if (video) video.srcObject = null;
};
window.getFrame = (videoId, width, height, canvasId, dotnet) => {
    const video = document.getElementById(videoId), canvas = document.getElementById(canvasId);
    canvas.width = width || video.videoWidth; canvas.height = height || video.videoHeight;
    canvas.getContext('2d').drawImage(video, 0, 0, canvas.width, canvas.height);
    const url = canvas.toDataURL('image/jpeg');
    dotnet.invokeMethodAsync('ProcessImageAsync', url);
    return url;
};
let cropRatio = 1, cropFree = true;
window.processImage = (url, aspectRatio, freeCrop) => new Promise(resolve => {
    cropRatio = isFinite(aspectRatio) && aspectRatio > 0 ? aspectRatio : 1; cropFree = freeCrop;
    const img = new Image();
    img.onload = () => {
        const canvas = document.getElementById('canvas');
        canvas.width = img.width; canvas.height = img.height;
        canvas.getContext('2d').drawImage(img, 0, 0);
        resolve();
    };
    img.onerror = () => resolve();
    img.src = url.replace('base64, ', 'base64,');
});
window.getCroppedImage = () => {
    const canvas = document.getElementById('canvas');
    if (cropFree) return canvas.toDataURL('image/jpeg');
    let w = canvas.width, h = w / cropRatio;
    if (h > canvas.height) { h = canvas.height; w = h * cropRatio; }
    const out = document.createElement('canvas');
    out.width = w; out.height = h;
    out.getContext('2d').drawImage(canvas, (canvas.width - w) / 2, (canvas.height - h) / 2, w, h, 0, 0, w, h);
    return out.toDataURL('image/jpeg');
};
function rotate(direction) {
    const canvas = document.getElementById('canvas'), copy = document.createElement('canvas');
    copy.width = canvas.width; copy.height = canvas.height; copy.getContext('2d').drawImage(canvas, 0, 0);
    canvas.width = copy.height; canvas.height = copy.width;
    const ctx = canvas.getContext('2d');
    ctx.translate(canvas.width / 2, canvas.height / 2); ctx.rotate(direction * Math.PI / 2);
    ctx.drawImage(copy, -copy.width / 2, -copy.height / 2);
    return canvas.toDataURL('image/jpeg');
}
window.rotateLeft = () => rotate(-1);
window.rotateRight = () => rotate(1);
window.convertImageToBase64 = async url => {
    const blob = await (await fetch(url)).blob();
    return await new Promise(resolve => { const r = new FileReader(); r.onload = () => resolve(r.result); r.readAsDataURL(blob); });
};

// Barcodes (BarCodeService): the value drawn as CODE128 (code set B) or CODE39 bars on a canvas, the text under
// it when displayValue is set (customText in place of the value), answered as a PNG data URL for an <img>.
const code128 = ('212222 222122 222221 121223 121322 131222 122213 122312 132212 221213 221312 231212 112232 122132 122231 113222 '
    + '123122 123221 223211 221132 221231 213212 223112 312131 311222 321122 321221 312212 322112 322211 212123 212321 232121 111323 '
    + '131123 131321 112313 132113 132311 211313 231113 231311 112133 112331 132131 113123 113321 133121 313121 211331 231131 213113 '
    + '213311 213131 311123 311321 331121 312113 312311 332111 314111 221411 431111 111224 111422 121124 121421 141122 141221 112214 '
    + '112412 122114 122411 142112 142211 241211 221114 413111 241112 134111 111242 121142 121241 114212 124112 124211 411212 421112 '
    + '421211 212141 214121 412121 111143 111341 131141 114113 114311 411113 411311 113141 114131 311141 411131 211412 211214 211232').split(' ');
const code39 = { '0': '000110100', '1': '100100001', '2': '001100001', '3': '101100000', '4': '000110001', '5': '100110000', '6': '001110000',
    '7': '000100101', '8': '100100100', '9': '001100100', 'A': '100001001', 'B': '001001001', 'C': '101001000', 'D': '000011001', 'E': '100011000',
    'F': '001011000', 'G': '000001101', 'H': '100001100', 'I': '001001100', 'J': '000011100', 'K': '100000011', 'L': '001000011', 'M': '101000010',
    'N': '000010011', 'O': '100010010', 'P': '001010010', 'Q': '000000111', 'R': '100000110', 'S': '001000110', 'T': '000010110', 'U': '110000001',
    'V': '011000001', 'W': '111000000', 'X': '010010001', 'Y': '110010000', 'Z': '011010000', '-': '010000101', '.': '110000100', ' ': '011000100',
    '*': '010010100', '$': '010101000', '/': '010100010', '+': '010001010', '%': '000101010' };
// Module widths of the bars and spaces in turn, starting with a bar.
function barWidths(value, format) {
    if (format === 'CODE128') {
        const codes = [...value].map(c => c.charCodeAt(0) - 32);
        if (!codes.length || codes.some(c => c < 0 || c > 95)) throw new Error('CODE128 (B) takes printable ASCII only');
        const check = codes.reduce((sum, c, i) => sum + c * (i + 1), 104) % 103;
        return [104, ...codes, check].map(c => code128[c]).join('') + '2331112';
    }
    if (format === 'CODE39') {
        const chars = ['*', ...value.toUpperCase(), '*'];
        if (value.includes('*') || chars.some(c => !code39[c])) throw new Error('CODE39 takes 0-9, A-Z and - . $ / + % space only');
        return chars.map(c => [...code39[c]].map(w => w === '1' ? 3 : 1).join('')).join('1');
    }
    throw new Error('Barcode format not supported: ' + format);
}
window.generateBarCode = (value, format, lineColor, width, height, displayValue, customText) => {
    const widths = [...barWidths(String(value ?? ''), format)].map(Number), module = width || 2, margin = 10;
    const text = displayValue ? (customText ?? String(value)) : '', canvas = document.createElement('canvas');
    canvas.width = (widths.reduce((a, b) => a + b, 0) + 20) * module + 2 * margin;
    canvas.height = (height || 100) + 2 * margin + (text ? 24 : 0);
    const ctx = canvas.getContext('2d');
    ctx.fillStyle = '#fff'; ctx.fillRect(0, 0, canvas.width, canvas.height);
    ctx.fillStyle = lineColor || '#000000';
    let x = margin + 10 * module;
    widths.forEach((w, i) => { if (i % 2 === 0) ctx.fillRect(x, margin, w * module, height || 100); x += w * module; });
    if (text) { ctx.font = '20px monospace'; ctx.textAlign = 'center'; ctx.fillText(text, canvas.width / 2, canvas.height - margin); }
    return canvas.toDataURL('image/png');
};

// Comment box: a content-editable div that shows its placeholder while empty.
window.setPlaceholder = (id, placeholder) => { const e = document.getElementById(id); if (e && !e.innerText.trim()) { e.innerText = placeholder; e.classList.add('placeholder-text'); } };
window.removePlaceholder = (id, placeholder) => { const e = document.getElementById(id); if (e && e.innerText === placeholder) { e.innerText = ''; e.classList.remove('placeholder-text'); } };
window.clearEditableDiv = (id, placeholder) => { const e = document.getElementById(id); if (e) { e.innerText = ''; window.setPlaceholder(id, placeholder); } };
window.getEditableDivContent = id => document.getElementById(id)?.innerText ?? '';
window.setEditableDivContent = (id, value, position) => {
    const e = document.getElementById(id);
    if (!e) return;
    e.innerText = value ?? ''; e.classList.remove('placeholder-text'); e.focus();
    const node = e.firstChild;
    if (node) { const range = document.createRange(); range.setStart(node, Math.min(position ?? node.length, node.length)); range.collapse(true); const s = getSelection(); s.removeAllRanges(); s.addRange(range); }
};

// Rich editor: a content-editable element under the names the editor's interop calls.
window.QuillFunctions = {
    createQuill: (el, toolbar, readOnly, placeholder) => { el.contentEditable = !readOnly; el.dataset.placeholder = placeholder || ''; el.classList.add('rich-editor'); },
    getQuillText: el => el.innerText,
    getQuillHTML: el => el.innerHTML.replace(/<!--[\s\S]*?-->/g, ''),
    getQuillContent: el => JSON.stringify({ ops: [{ insert: el.innerText }] }),
    loadQuillContent: (el, content) => { try { el.innerText = JSON.parse(content).ops.map(o => typeof o.insert === 'string' ? o.insert : '').join(''); } catch { el.innerHTML = content ?? ''; } },
    enableQuillEditor: (el, mode) => el.contentEditable = !!mode,
    setQuillHTML: (el, html) => el.innerHTML = html ?? '',
    setSelection: (el, range) => { const node = el.firstChild; if (!node || !range) return; const r = document.createRange(); r.setStart(node, Math.min(range.index ?? 0, node.length ?? 0)); r.collapse(true); getSelection().removeAllRanges(); getSelection().addRange(r); },
    getSelection: el => { const s = getSelection(); return s.rangeCount && el.contains(s.anchorNode) ? { index: s.anchorOffset, length: s.toString().length } : null; },
    focus: el => el.focus(),
    blur: el => el.blur(),
    insertHtml: (el, range, html) => { el.focus(); document.execCommand('insertHTML', false, html); }
};

// Public-key encryption of short texts (RSA-OAEP, SHA-256), in key-sized chunks joined by '.'.
window.rsaEncryption = {
    encrypt: async (pem, text) => {
        const der = Uint8Array.from(atob(pem.replace(/-----[^-]+-----|\s/g, '')), c => c.charCodeAt(0));
        const key = await crypto.subtle.importKey('spki', der, { name: 'RSA-OAEP', hash: 'SHA-256' }, false, ['encrypt']);
        const bytes = new TextEncoder().encode(text), size = key.algorithm.modulusLength / 8 - 66, parts = [];
        for (let i = 0; i < bytes.length; i += size) {
            const enc = new Uint8Array(await crypto.subtle.encrypt({ name: 'RSA-OAEP' }, key, bytes.slice(i, i + size)));
            parts.push(btoa(String.fromCharCode(...enc)));
        }
        return parts.join('.');
    }
};

window.detectClientInfo = () => {
    const ua = navigator.userAgent;
    const browser = /Edg\//.test(ua) ? 'Edge' : /Chrome\//.test(ua) ? 'Chrome' : /Firefox\//.test(ua) ? 'Firefox' : /Safari\//.test(ua) ? 'Safari' : 'Other';
    const os = /Android/.test(ua) ? 'Android' : /iPhone|iPad|iPod/.test(ua) ? 'iOS' : /Windows/.test(ua) ? 'Windows' : /Mac OS/.test(ua) ? 'MacOS' : /Linux/.test(ua) ? 'Linux' : 'Other';
    return { userAgent: ua, browser, operatingSystem: os, deviceType: window.isMobileDevice() ? 'Mobile' : 'Desktop' };
};

// Application insights: telemetry goes to the console.
window.addTelemetryInitializer = item => console.debug('telemetry initializer', item);
window.appInsights = new Proxy({}, { has: () => true, get: (_, name) => (...args) => console.debug('appInsights.' + String(name), ...args) });

// Files, printing and downloads.
window.triggerFileDownload = (fileName, url) => { const a = document.createElement('a'); a.href = url; a.download = fileName ?? ''; document.body.appendChild(a); a.click(); a.remove(); };
window.downloadBulkFromUrls = (urls, folderName) => (urls || []).forEach((url, i) => setTimeout(() => window.triggerFileDownload(`${folderName ?? 'files'}_${url.split('/').pop()}`, url), i * 300));
window.printFromUrl = url => { const f = document.createElement('iframe'); f.style.display = 'none'; f.src = url; f.onload = () => f.contentWindow.print(); document.body.appendChild(f); };
window.printSection = id => { const w = window.open('', '_blank'); w.document.write(`<html><head>${document.head.innerHTML}</head><body>${document.getElementById(id)?.outerHTML ?? ''}</body></html>`); w.document.close(); w.onload = () => w.print(); };

// PDF preview: the browser's own viewer in a frame beside the canvas that the previewer renders.
const pdfView = { url: null, page: 1, zoom: 100 };
function showPdf() {
    const canvas = document.getElementById('pdf-render');
    if (!canvas || !pdfView.url) return;
    let frame = document.getElementById('pdf-frame');
    if (!frame) { frame = document.createElement('iframe'); frame.id = 'pdf-frame'; frame.style.cssText = 'width:100%;height:58vh;border:0'; canvas.style.display = 'none'; canvas.after(frame); }
    frame.src = `${pdfView.url}#page=${pdfView.page}&zoom=${pdfView.zoom}`;
    const num = document.getElementById('page-num'); if (num) num.textContent = pdfView.page;
    const count = document.getElementById('page-count'); if (count) count.textContent = '-';
}
window.LoadPdf = url => { Object.assign(pdfView, { url, page: 1, zoom: 100 }); showPdf(); };
window.zoomIn = () => { pdfView.zoom += 25; showPdf(); };
window.zoomOut = () => { pdfView.zoom = Math.max(25, pdfView.zoom - 25); showPdf(); };
window.showNextPage = () => { pdfView.page++; showPdf(); };
window.showPrevPage = () => { pdfView.page = Math.max(1, pdfView.page - 1); showPdf(); };

// PDF writing: text lines on A4 pages (Helvetica), returned as a blob URL.
function textPdf(lines, landscape) {
    const [W, H] = landscape ? [842, 595] : [595, 842], perPage = Math.floor((H - 80) / 14), pages = [];
    for (let i = 0; i < Math.max(1, lines.length); i += perPage) pages.push(lines.slice(i, i + perPage));
    const esc = s => String(s ?? '').replace(/[^\x20-\x7e]/g, '?').replace(/([\\()])/g, '\\$1');
    const objs = ['<< /Type /Catalog /Pages 2 0 R >>', '', '<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>'], kids = [];
    pages.forEach(page => {
        const body = 'BT /F1 10 Tf 14 TL 40 ' + (H - 40) + ' Td ' + page.map(l => `(${esc(l)}) '`).join(' ') + ' ET';
        objs.push(`<< /Length ${body.length} >>\nstream\n${body}\nendstream`);
        objs.push(`<< /Type /Page /Parent 2 0 R /MediaBox [0 0 ${W} ${H}] /Resources << /Font << /F1 3 0 R >> >> /Contents ${objs.length} 0 R >>`);
        kids.push(`${objs.length} 0 R`);
    });
    objs[1] = `<< /Type /Pages /Kids [${kids.join(' ')}] /Count ${kids.length} >>`;
    let pdf = '%PDF-1.4\n';
    const offsets = objs.map((o, i) => { const at = pdf.length; pdf += `${i + 1} 0 obj\n${o}\nendobj\n`; return at; });
    const xref = pdf.length;
    pdf += `xref\n0 ${objs.length + 1}\n0000000000 65535 f \n` + offsets.map(o => String(o).padStart(10, '0') + ' 00000 n \n').join('');
    pdf += `trailer\n<< /Size ${objs.length + 1} /Root 1 0 R >>\nstartxref\n${xref}\n%%EOF`;
    return URL.createObjectURL(new Blob([pdf], { type: 'application/pdf' }));
}
// Any value as text lines: objects become "key: value" lines, lists one block per item.
function toLines(value, indent = '') {
    if (value == null) return [];
    if (Array.isArray(value)) return value.flatMap(v => [...toLines(v, indent), '']);
    if (typeof value === 'object') return Object.entries(value).flatMap(([k, v]) => v !== null && typeof v === 'object' ? [indent + k + ':', ...toLines(v, indent + '  ')] : [`${indent}${k}: ${v ?? ''}`]);
    return String(value).split('\n').map(l => indent + l);
}
// Table exports: columns are a list of headings, paired with each row's values by position (the callers
// build rows in the columns' order), or a { key: header } map whose keys name the rows' fields.
function tableRows(headerDetails, columns, data, totalRow) {
    const byPosition = Array.isArray(columns), cols = byPosition ? columns.map((c, i) => [i, c]) : Object.entries(columns || {});
    const cell = (row, key) => { if (!row) return ''; const k = byPosition ? Object.keys(row)[key] : Object.keys(row).find(x => x.toLowerCase() === String(key).toLowerCase()); const v = k != null ? row[k] : ''; return v == null ? '' : typeof v === 'object' ? JSON.stringify(v) : v; };
    const head = Array.isArray(headerDetails) ? headerDetails.map(r => [].concat(r).join(' ')) : Object.entries(headerDetails || {}).map(([k, v]) => `${k}: ${v ?? ''}`);
    return { head, header: cols.map(c => c[1]), rows: (data || []).map(r => cols.map(c => cell(r, c[0]))), total: totalRow ? cols.map(c => cell(totalRow, c[0])) : null };
}
function tablePdf(headerDetails, columns, data, totalRow, note, orgName, address, phone, isPortrait, showSignature) {
    const t = tableRows(headerDetails, columns, data, totalRow);
    const line = r => r.map(v => String(v).slice(0, 18).padEnd(18)).join(' ');
    return textPdf([orgName, address, phone, ...t.head, '', line(t.header), ...t.rows.map(line), ...(t.total ? [line(t.total)] : []), '', note, ...(showSignature ? ['', '', line(['Prepared By', 'Checked By', 'Approved By'])] : [])].filter(l => l != null), isPortrait === false);
}
window.tableToPdf = tablePdf;
window.gridViewToPdf = tablePdf;
function tableExcel(headerDetails, columns, data, totalRow, note, orgName, address, phone, fileName) {
    const t = tableRows(headerDetails, columns, data, totalRow), e = s => String(s ?? '').replace(/&/g, '&amp;').replace(/</g, '&lt;');
    const tr = (r, tag = 'td') => '<tr>' + r.map(v => `<${tag}>${e(v)}</${tag}>`).join('') + '</tr>';
    const html = '<html><head><meta charset="utf-8"></head><body><table>' + [orgName, address, phone, ...t.head].filter(Boolean).map(l => tr([l], 'th')).join('')
        + tr(t.header, 'th') + t.rows.map(r => tr(r)).join('') + (t.total ? tr(t.total, 'th') : '') + (note ? tr([note]) : '') + '</table></body></html>';
    window.triggerFileDownload((fileName || 'export') + '.xls', URL.createObjectURL(new Blob([html], { type: 'application/vnd.ms-excel' })));
}
window.tableToExcel = tableExcel;
window.gridViewToExcel = tableExcel;
window.htmlToPdf = id => textPdf((document.getElementById(id)?.innerText ?? '').split('\n'));
window.htmlStringToPdf = (html, returnBase64) => {
    const div = document.createElement('div'); div.innerHTML = html ?? '';
    const url = textPdf(div.innerText.split('\n'));
    return returnBase64 ? fetch(url).then(r => r.blob()).then(b => new Promise(res => { const f = new FileReader(); f.onload = () => res(f.result); f.readAsDataURL(b); })) : url;
};
window.imagesToPdf = (imageUrls, width, height, perRow) => textPdf((imageUrls || []).map((u, i) => `Image ${i + 1}: ${u}`));
window.generateInvoicePdf = (...args) => textPdf(toLines(args));
window.generateSalesInvoicePdf = (...args) => textPdf(toLines(args));
window.generateVoucherPdf = (...args) => textPdf(toLines(args));
window.entranceAdmitCardPdf = (...args) => textPdf(toLines(args));

// Maps: a plain panel listing the positions (no map tiles are served).
function mapPanel(id) {
    const e = document.getElementById(id);
    if (e && !e.classList.contains('map-panel')) e.classList.add('map-panel');
    return e;
}
window.initializeMap = (lat, lng) => { const e = mapPanel('map'); if (e) e.textContent = `Position: ${lat}, ${lng}`; };
window.updateBusMarker = (lat, lng) => { const e = mapPanel('map'); if (e) e.textContent = `Bus: ${lat}, ${lng}`; };
window.mapInterop = {
    id: null, markers: {}, history: [], follow: null,
    render() {
        const e = mapPanel(this.id); if (!e) return;
        e.innerText = Object.entries(this.markers).map(([d, m]) => `${m.vehicleNo ?? d}: ${m.latitude}, ${m.longitude} ${m.time ?? ''} ${m.speed ?? ''}${this.follow === d ? ' (following)' : ''}`).join('\n')
            + (this.history.length ? `\nHistory: ${this.history.length} points` : '');
    },
    initializeMap(dotnet, mapId, latitude, longitude) { this.id = mapId; this.markers = {}; this.history = []; this.render(); },
    updateMarker(deviceId, latitude, longitude, vehicleNo, time, speed) { this.markers[deviceId] = { latitude, longitude, vehicleNo, time, speed }; this.render(); },
    removeMarker(deviceId) { delete this.markers[deviceId]; this.render(); },
    clearAllMarkersExcept(deviceId) { this.markers = deviceId in this.markers ? { [deviceId]: this.markers[deviceId] } : {}; this.render(); },
    followDevice(deviceId) { this.follow = deviceId; this.render(); },
    clearFollowDevices() { this.follow = null; this.render(); },
    plotHistory(deviceId, vehicleNo, points) { this.history = points || []; this.render(); },
    clearHistory() { this.history = []; this.render(); },
    playHistory() { }, pauseHistory() { }, restartHistory() { }, resizeMap() { },
    disposeMap() { this.id = null; this.markers = {}; this.history = []; }
};
// Map picker: a click on the panel picks a point around the centre (0.01 degree per 20 pixels).
window.mapPicker = {
    init(lat, lng, defaultLat, defaultLng, dotnet) {
        const e = mapPanel('mapPicker'); if (!e) return;
        const cLat = Number(lat || defaultLat), cLng = Number(lng || defaultLng);
        e.textContent = `Centre: ${cLat.toFixed(5)}, ${cLng.toFixed(5)} (click to pick)`;
        e.onclick = ev => {
            const r = e.getBoundingClientRect();
            const pLat = cLat - (ev.clientY - r.top - r.height / 2) / 2000, pLng = cLng + (ev.clientX - r.left - r.width / 2) / 2000;
            e.textContent = `Picked: ${pLat.toFixed(5)}, ${pLng.toFixed(5)}`;
            dotnet.invokeMethodAsync('OnMapLocationSelectedAsync', Number(pLat.toFixed(6)), Number(pLng.toFixed(6)));
        };
    },
    initPreview(lat, lng) { const e = mapPanel('mapPreview'); if (e) e.textContent = `Location: ${lat}, ${lng}`; }
};

// Screen sharing: the shared screen shows in a video overlay.
let sharedStream = null;
function showStream() {
    let v = document.getElementById('screen-share-video');
    if (!v) { v = document.createElement('video'); v.id = 'screen-share-video'; v.autoplay = true; v.muted = true; v.onclick = () => v.remove(); document.body.appendChild(v); }
    v.srcObject = sharedStream;
}
window.startScreenShare = async () => { sharedStream = await navigator.mediaDevices.getDisplayMedia({ video: true }); };
window.screenShareAndPreview = async () => { await window.startScreenShare(); showStream(); };
window.receiveScreenShare = () => { if (sharedStream) showStream(); };

// Module documents: each printable record as text lines in a PDF; each report as a sheet of rows.
['generateInvoicePdf', 'generateSalesInvoicePdf', 'generateVoucherPdf', 'entranceAdmitCardPdf', 'generateBulkInvoicePdf', 'generateAdmitCardPdf',
    'generateBirthdayCardPdf', 'generateBusCardPdf', 'generateCertificatePdf', 'generateEvaluationPdf', 'generateGradeSheetPdf', 'generateIDCardPdf',
    'generateIdCardPdf', 'generateStaffIDCardPdf', 'duesReminderPdf', 'monthlyAttendancePdf', 'marksEntry'].forEach(name => window[name] = (...args) => textPdf(toLines(args)));
function linesExcel(fileName, heading, value) {
    const rows = (Array.isArray(value) ? value : [value]).filter(r => r != null);
    const keys = [...new Set(rows.flatMap(r => typeof r === 'object' ? Object.keys(r) : []))];
    tableExcel(null, Object.fromEntries(keys.map(k => [k, k])), rows, null, null, heading[0], heading[1], null, fileName);
}
window.exportEvaluationReport = (data, subjectKey, fileName, orgName, address) => linesExcel(fileName, [orgName, address], data);
window.exportMarkLedgerToExcel = (ledgers, subjects, detail, orgName, address, fileName) => linesExcel(fileName, [orgName, address], ledgers?.markLedgers ?? ledgers);
window.marksEntryReport = (data, fileName, orgName, address) => linesExcel(fileName, [orgName, address], data);
// The marks ledger: a row per student, a column per class subject (marks, or the grade of a graded subject), on a landscape page.
window.marksLedgerPdf = (ledgers, subjects, withMarks, everest, orgName, address, phone, className, examTypeName, sectionName) => {
    const names = (subjects || []).map(s => s.subjectName ?? s.name ?? '');
    const mark = (l, i) => { const c = l.students?.[i]; return !withMarks || !c ? '' : c.isGrade ? c.gradeOrm : c.subjectTotMarks; };
    const rows = (ledgers || []).map(l => ({ Roll: l.rollNo, Name: l.studentName, ...Object.fromEntries(names.map((n, i) => [n, mark(l, i)])),
        Total: withMarks ? l.totalMarks : '', GPA: withMarks ? l.aGpa : '', Result: withMarks ? l.result : '' }));
    return tablePdf([[`Marks Ledger: ${className ?? ''} ${sectionName ?? ''} - ${examTypeName ?? ''}`]], ['Roll', 'Name', ...names, 'Total', 'GPA', 'Result'], rows, null, null, orgName, address, phone, false);
};
window.monthlyAttendanceExcel = (report, name, address, fileName) => linesExcel(fileName, [name, address], report);
window.previewPdf = async streamRef => window.open(URL.createObjectURL(new Blob([await streamRef.arrayBuffer()], { type: 'application/pdf' })), '_blank');
window.disposeScrollListener = () => { };

// Routine timetable: a card dropped on a "day_period" cell reports its id and the new day and period.
let routineRef = null, routineDragEnabled = true;
window.setRoutineDragDropEnabled = enabled => routineDragEnabled = enabled;
window.initRoutineDragAndDrop = dotnet => routineRef = dotnet;
window.handleDragStart = e => {
    if (!routineDragEnabled) { e.preventDefault(); return; }
    e.dataTransfer.setData('text/plain', e.currentTarget.dataset.id);
};
window.handleDrop = e => {
    e.preventDefault();
    const cell = e.target.closest('.drop-zone'), id = Number(e.dataTransfer.getData('text/plain'));
    if (!routineRef || !cell || !id) { routineRef?.invokeMethodAsync('OnRoutineDropFailed'); return; }
    const [day, period] = cell.id.split('_').map(Number);
    routineRef.invokeMethodAsync('OnRoutineDroppedAsync', id, day, period);
};

// Template designer: elements dragged inside the template report their new position in millimetres.
let templateRef = null, templateScale = 1, dragOffset = { x: 0, y: 0 };
window.initializeDragDrop = dotnet => templateRef = dotnet;
window.zoomTemplate = scale => {
    templateScale = scale || 1;
    const e = document.getElementById('template-container');
    if (e) { e.style.transform = `scale(${templateScale})`; e.style.transformOrigin = '0 0'; }
};
window.allowDrop = e => e.preventDefault();
window.drag = e => {
    const r = e.target.getBoundingClientRect();
    dragOffset = { x: e.clientX - r.left, y: e.clientY - r.top };
    e.dataTransfer.setData('text/plain', e.target.id);
};
window.drop = e => {
    e.preventDefault();
    const id = e.dataTransfer.getData('text/plain'), el = document.getElementById(id), box = document.getElementById('template-container');
    if (!el || !box || !templateRef) return;
    const r = box.getBoundingClientRect(), px = 96 / 25.4;
    const left = (e.clientX - r.left - dragOffset.x) / templateScale / px, top = (e.clientY - r.top - dragOffset.y) / templateScale / px;
    el.style.left = left + 'mm'; el.style.top = top + 'mm';
    templateRef.invokeMethodAsync('UpdateElementPosition', id, Number(left.toFixed(2)), Number(top.toFixed(2)));
};

// Conversation inbox: resizes and reaching the top of the chat box are reported back.
window.registerInboxComponent = dotnet => {
    window.addEventListener('resize', () => dotnet.invokeMethodAsync('WindowResized').catch(() => { }));
    const box = document.getElementById('chatbox');
    if (box) box.addEventListener('scroll', () => { if (box.scrollTop === 0) dotnet.invokeMethodAsync('OnScrollToTopAsync').catch(() => { }); });
};
window.scrollChatBox = () => { const box = document.getElementById('chatbox'); if (box) box.scrollTop = box.scrollHeight; };

window.initMap = () => mapPanel('map');
window.showBusLocations = locations => {
    const e = mapPanel('map');
    if (e) e.innerText = (Array.isArray(locations) ? locations : [locations]).filter(Boolean).map(l => Object.entries(l).map(([k, v]) => `${k}: ${v}`).join(', ')).join('\n');
};

// Runs projectlive.js in pages of overlayToHtml's form against answers in serverController's
// formats.
const { test } = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const { JSDOM, VirtualConsole } = require('jsdom');

const script = fs.readFileSync(path.join(__dirname, '../../ProjectLive/src/Web/projectlive.js'), 'utf8');
const server = 'http://localhost:8081';
// Field names of flightDataViewModel.sendDataToLocalHost, in its order.
const fields = ['altitude', 'heading', 'groundSpeed', 'airSpeed', 'vSpeed', 'planeLat', 'planeLong', 'dep', 'arr',
    'callsign', 'dtg', 'distance', 'flightPercent', 'eta', 'ttg', 'simTime', 'realTime', 'isConnected',
    'flightPercentDouble', 'onGround', 'landingrate', 'metar', 'fps', 'aircraftType'];

const sleep = ms => new Promise(resolve => setTimeout(resolve, ms));

function flightData(values) {
    return fields.map((name, i) => values[name] ?? 'v' + i).join('; nextDataSource :');
}

function answer(data, ids = '', texts = '', transform = '', testing = 0) {
    return [data, ids, texts, transform, testing].join('@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@');
}

// Opens, for test t, the page as overlayToHtml builds it, with the address replaced as it does; fetch answers
// from the answers object at the time of each request.
function open(t, body, answers, bodyAttributes = '') {
    const html = '<!DOCTYPE html>\r\n    <html>\r\n<head>\r\n    <style>\r\n#x{}</style> ' +
        '<script type="text/javascript" charset="UTF - 8">' + script.replace("'http://localhost:80", "'" + server) +
        '</script>\r\n<body class="projectLiveBody" id="isFinal" ' + bodyAttributes + '>\r\n' + body + '</body></html>';
    const page = { requests: [], errors: [] };
    const virtualConsole = new VirtualConsole();
    virtualConsole.on('jsdomError', e => page.errors.push(e.message));
    page.dom = new JSDOM(html, {
        runScripts: 'dangerously', virtualConsole, beforeParse(window) {
            window.fetch = url => {
                page.requests.push(url);
                const text = answers[url];
                return Promise.resolve({ text: () => Promise.resolve(text) });
            };
        }
    });
    page.doc = page.dom.window.document;
    // Closing stops the page's timers, which would otherwise keep node running.
    t.after(() => page.dom.window.close());
    // Returns once two more requests went out to url, so the answer in place now has been handled.
    page.served = async (url = server + '/') => {
        const count = () => page.requests.filter(r => r === url).length;
        const start = count();
        for (let waited = 0; count() < start + 2; waited += 20) {
            assert.ok(waited < 5000, 'no request to ' + url);
            await sleep(20);
        }
    };
    return page;
}

const landing = '<div class="DONOTCHANGETHIS" id="land"><div class="projectLiveLanding relativePosition" id="1">\r\n' +
    '    <img class="projectLiveLandingImage absolutePosition" id="landLandingRateImage" src="Assets\\0bg.png" />\r\n' +
    '    <p class="projectLiveLandingTextTop absolutePosition centeredText" style="top: 10%;" id="landLandingRateTextTop" >Landed</p>\r\n' +
    '    <p class="projectLiveLandingTextBottom absolutePosition centeredText" style="top: 60%;" id="landLandingRateTextBottom" > fpm</p></div></div>';

test('fills the flight data spans in field order, the progress bar, custom texts and a position that changes after loading', async t => {
    const spans = fields.map(name => '<span class="projectLiveText flightDataSOURCE' + name.toLowerCase() +
        ' DONOTCHANGETHIS" id="text' + name + '" ></span>').join('\r\n');
    const body = spans + '\r\n<span class="projectLiveText DONOTCHANGETHIS" id="greeting" >Hi</span>' +
        '\r\n<div class="projectLiveProgress DONOTCHANGETHIS" id="bar" >\r\n    <div class="projectLiveProgressFront relativePosition easeTransition" id="barProgressFront" style="height:100%;background-color:#ff0000;"></div>\r\n</div>';
    const answers = {};
    const reply = xy => answer(flightData({ flightPercentDouble: '0.25' }),
        'greeting@!!!!CUSTOMTEXTSEPARATOR!!!!@missing', 'Hello <b>\r\nthere@!!!!CUSTOMTEXTSEPARATOR!!!!@x',
        'truetransformSeparator' + xy + 'transformSeparatorpositiontransformSeparatorbar');
    // The studio still holds an earlier drag's position, which the page already shows.
    answers[server + '/'] = reply('500,40');
    const page = open(t, body, answers);
    await page.served();
    const doc = page.doc;
    fields.forEach((name, i) => {
        const expected = name === 'flightPercentDouble' ? '0.25' : 'v' + i;
        assert.strictEqual(doc.getElementById('text' + name).textContent, expected, name);
    });
    assert.strictEqual(doc.getElementById('barProgressFront').style.width, '25%');
    assert.strictEqual(doc.getElementById('greeting').innerHTML, 'Hello &lt;b&gt;<br>there');
    assert.strictEqual(doc.getElementById('bar').style.left, '');
    answers[server + '/'] = reply('120.5,80');
    await page.served();
    assert.strictEqual(doc.getElementById('bar').style.left, '120.5px');
    assert.strictEqual(doc.getElementById('bar').style.top, '80px');
});

test('shows the landing with its rate when the plane touches down or on the test flag, then hides it', async t => {
    const answers = {};
    const url = server + '/';
    // A page opened on the ground shows no landing.
    answers[url] = answer(flightData({ onGround: 'true' }));
    const page = open(t, landing, answers);
    const card = () => page.doc.getElementById('1');
    await page.served();
    assert.strictEqual(card().style.display, 'none');
    answers[url] = answer(flightData({ onGround: 'false', landingrate: '-80' }));
    await page.served();
    assert.strictEqual(card().style.display, 'none');
    answers[url] = answer(flightData({ onGround: 'true', landingrate: '-142' }));
    await page.served();
    assert.strictEqual(card().style.display, '');
    assert.strictEqual(page.doc.getElementById('landLandingRateTextBottom').textContent, '-142 fpm');
    await sleep(1100);
    assert.strictEqual(card().style.display, 'none');
    answers[url] = answer(flightData({ onGround: 'true', landingrate: '-95' }), '', '', '', 1);
    await page.served();
    assert.strictEqual(card().style.display, '');
    assert.strictEqual(page.doc.getElementById('landLandingRateTextBottom').textContent, '-95 fpm');
});

test('an instant page keeps its overlay while a restarted studio has none open, and reloads when the key changes', async t => {
    const answers = {};
    const keyUrl = server + '/overlay/refreshkey';
    answers[server + '/'] = answer('');
    answers[keyUrl] = '3';
    const page = open(t, '', answers, 'data-is-instant="true" data-refresh-key=3');
    await page.served(keyUrl);
    assert.deepStrictEqual(page.errors, []);
    answers[keyUrl] = '0';
    await page.served(keyUrl);
    assert.deepStrictEqual(page.errors, []);
    answers[keyUrl] = '4';
    await page.served(keyUrl);
    // jsdom does not navigate; it reports the reload as not implemented.
    assert.match(page.errors.join('\n'), /navigation/);
});

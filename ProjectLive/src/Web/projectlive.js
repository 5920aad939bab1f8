// Runtime script of every overlay page. overlayToHtml puts it into the page after replacing the
// server address below (with the quote in front of it) by the studio's own address.
(function () {
    var server = 'http://localhost:80';
    // Separators of the studio's answers: serverController.ResponseThread joins five parts,
    // flightDataViewModel.sendDataToLocalHost joins the fields, the overlay view model joins the
    // custom text ids and texts, and overlayEditor.sendTransformData joins the transform parts.
    var partSeparator = '@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@';
    var fieldSeparator = '; nextDataSource :';
    var customTextSeparator = '@!!!!CUSTOMTEXTSEPARATOR!!!!@';
    var transformSeparator = 'transformSeparator';
    // Field names in the order sendDataToLocalHost writes them, lower-cased as in the
    // flightDataSOURCE<name> classes of the text spans.
    var fields = ['altitude', 'heading', 'groundspeed', 'airspeed', 'vspeed', 'planelat', 'planelong',
        'dep', 'arr', 'callsign', 'dtg', 'distance', 'flightpercent', 'eta', 'ttg', 'simtime', 'realtime',
        'isconnected', 'flightpercentdouble', 'onground', 'landingrate', 'metar', 'fps', 'aircrafttype'];
    var pollInterval = 500;
    var landingRate = '';
    // Null until the first flight data, so a page opened on the ground shows no landing.
    var wasOnGround = null;
    var wasTesting = false;
    // Transform text of the last answer; null until the first, which the page's markup already shows.
    var lastTransform = null;

    // Escapes text as htmlHelper.makeTextHtmlFriendly does for the texts written into the page.
    function toHtml(text) {
        return text.replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/\r?\n/g, '<br/>');
    }

    // Shows every landing element with the rate in front of its bottom text (the suffix
    // overlayToHtml writes there), and hides it again after the seconds its inner div's id holds.
    function showLanding() {
        document.querySelectorAll('.projectLiveLanding').forEach(function (landing) {
            landing.querySelectorAll('.projectLiveLandingTextBottom').forEach(function (bottom) {
                if (bottom.template === undefined) {
                    bottom.template = bottom.innerHTML;
                }
                bottom.innerHTML = toHtml(landingRate) + bottom.template;
            });
            landing.style.display = '';
            clearTimeout(landing.hideTimer);
            landing.hideTimer = setTimeout(function () {
                landing.style.display = 'none';
            }, parseFloat(landing.id) * 1000);
        });
    }

    function showFlightData(data) {
        // The studio sends nothing here until its first simulator read.
        if (data === '') {
            return;
        }
        var values = data.split(fieldSeparator);
        var value = {};
        fields.forEach(function (name, i) {
            value[name] = values[i] === undefined ? '' : values[i];
            document.querySelectorAll('.flightDataSOURCE' + name).forEach(function (span) {
                span.textContent = value[name];
            });
        });
        // flightPercentDouble is the flown share from 0 to 1.
        document.querySelectorAll('.projectLiveProgress').forEach(function (bar) {
            var front = document.getElementById(bar.id + 'ProgressFront');
            if (front) {
                front.style.width = (parseFloat(value.flightpercentdouble) * 100) + '%';
            }
        });
        landingRate = value.landingrate;
        var onGround = value.onground === 'true';
        if (onGround && wasOnGround === false) {
            showLanding();
        }
        wasOnGround = onGround;
    }

    function showCustomTexts(ids, texts) {
        ids.forEach(function (id, i) {
            var span = id === '' ? null : document.getElementById(id);
            if (span && texts[i] !== undefined) {
                span.innerHTML = toHtml(texts[i]);
            }
        });
    }

    // "true", "x,y", "position" or "size", element name: while the editor moves or resizes an
    // element, the page follows it.
    function applyTransform(parts) {
        var element = parts[0] === 'true' ? document.getElementById(parts[3]) : null;
        if (!element) {
            return;
        }
        var xy = parts[1].split(',');
        if (parts[2] === 'position') {
            element.style.left = xy[0] + 'px';
            element.style.top = xy[1] + 'px';
        } else if (parts[2] === 'size') {
            element.style.width = xy[0] + 'px';
            element.style.height = xy[1] + 'px';
        }
    }

    function update(answer) {
        var parts = answer.split(partSeparator);
        if (parts.length < 5) {
            return;
        }
        showFlightData(parts[0]);
        showCustomTexts(parts[1].split(customTextSeparator), parts[2].split(customTextSeparator));
        // The studio keeps its last transform, so only one that changes while the page is open is applied.
        if (lastTransform !== null && parts[3] !== lastTransform) {
            applyTransform(parts[3].split(transformSeparator));
        }
        lastTransform = parts[3];
        var testing = parts[4] === '1';
        if (testing && !wasTesting) {
            showLanding();
        }
        wasTesting = testing;
    }

    // Asks the server one request at a time, so the studio's single response thread never gets
    // a queue of them.
    function poll(path, handle, interval) {
        fetch(server + path).then(function (response) {
            return response.text();
        }).then(handle).catch(function () {
        }).then(function () {
            setTimeout(function () {
                poll(path, handle, interval);
            }, interval);
        });
    }

    document.addEventListener('DOMContentLoaded', function () {
        document.querySelectorAll('.projectLiveLanding').forEach(function (landing) {
            landing.style.display = 'none';
        });
        poll('/', update, pollInterval);
        // Instant pages reload when the studio serves another overlay. Its key is "0" until an
        // overlay is opened after the studio starts, so the page keeps what it shows until then.
        var body = document.body;
        if (body.getAttribute('data-is-instant') === 'true') {
            poll('/overlay/refreshkey', function (key) {
                if (key !== '0' && key !== body.getAttribute('data-refresh-key')) {
                    location.reload();
                }
            }, 1000);
        }
    });
})();

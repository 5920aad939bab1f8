/*
 * Tests the chatbot's saved types and their setter rules. A botConfig holding a command, a timer
 * and a song request is put through an XmlSerializer round trip, then read back to check which
 * values survive and which are rebuilt on load. Other tests cover the activation text and
 * frequency guards, a cooldown that must clear on its own in real time, a loaded timer's delay,
 * song duration text and the landing prediction text. The timer test reads the private
 * System.Timers.Timer fields by reflection, so it depends on the field names timer and delayTimer.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Serialization;
using Project_Live.Classes.Chatbot;
using Project_Live.Properties;
using Xunit;

namespace ProjectLive.Tests
{
    public class ChatbotTests
    {
        [Fact]
        public void BotConfigRoundTripsThroughTheConfigSerializer()
        {
            botConfig config = new botConfig { notificationSub = "$(username) subbed", predictionLimitB = -600, isAuthenticated = true };
            config.commands.Add(new twitchCommand { activationText = "!hi", response = "hello", cooldown = 4.5, scope = 3, replyInWhisper = true, isEnabled = false, isNewCommand = true });
            config.timers.Add(new twitchTimer { name = "Discord", response = "join", frequency = 12, delay = 2, isEnabled = false });
            config.songRequests.Add(new songRequest { id = "abc", name = "Song", requester = "viewer", duration = 215 });

            // The same StringWriter/StringReader round trip serializeConfig and deSerializeConfig use.
            XmlSerializer serializer = new XmlSerializer(typeof(botConfig));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, config);
            botConfig read = (botConfig)serializer.Deserialize(new StringReader(sw.ToString()));

            Assert.Equal("$(username) subbed", read.notificationSub);
            Assert.Equal(-600, read.predictionLimitB);
            Assert.True(read.isAuthenticated);
            twitchCommand command = Assert.Single(read.commands);
            Assert.Equal(("!hi", "hello", 4.5, 3, true, false), (command.activationText, command.response, command.cooldown, command.scope, command.replyInWhisper, command.isEnabled));
            // isVipOnly is never assigned in this test, yet it is expected to read back as true.
            Assert.True(command.isVipOnly);
            // isNewCommand was set true before serializing but is expected false after the read,
            // so it must not come through the round trip.
            Assert.False(command.isNewCommand);
            twitchTimer timer = Assert.Single(read.timers);
            Assert.Equal(("Discord", "join", 12d, 2d, false), (timer.name, timer.response, timer.frequency, timer.delay, timer.isEnabled));
            songRequest request = Assert.Single(read.songRequests);
            // The duration of 215 seconds is 3 minutes and 35 seconds, hence "3:35".
            Assert.Equal(("abc", "Song", "viewer", "3:35"), (request.id, request.name, request.requester, request.durationStr));
        }

        [Theory]
        [InlineData("!my cmd", "!mycmd")]
        [InlineData("", "!old")]
        public void ActivationTextDropsSpacesAndRefusesEmpty(string input, string expected)
        {
            twitchCommand command = new twitchCommand { activationText = "!old" };
            int raised = 0;
            command.PropertyChanged += (o, e) => { if (e.PropertyName == "activationText") raised++; };
            command.activationText = input;
            // "!my cmd" loses its space and gives "!mycmd"; an empty input is refused and "!old"
            // stays.
            Assert.Equal(expected, command.activationText);
            // The change event is expected exactly once in both cases, so even a refused value
            // raises it.
            Assert.Equal(1, raised);
        }

        [Fact]
        public async Task CooldownClearsItselfAfterTheSetSeconds()
        {
            twitchCommand command = new twitchCommand { cooldown = 0.2 };
            command.beginCooldown();
            Assert.True(command.isCoolingDown);
            // Polls every 50 ms for at most 100 rounds, about 5 seconds, against a cooldown of 0.2
            // seconds, so the test fails only if the cooldown never clears.
            for (int i = 0; i < 100 && command.isCoolingDown; i++)
            {
                await Task.Delay(50);
            }
            Assert.False(command.isCoolingDown);
        }

        [Theory]
        [InlineData(0.05, 5)]
        [InlineData(0.1, 0.1)]
        public void TimerFrequencyUnderATenthOfAMinuteKeepsThePreviousValue(double input, double expected)
        {
            twitchTimer timer = new twitchTimer { isEnabled = false };
            timer.frequency = input;
            // 0.05 is under the 0.1 floor and leaves the previous value, 5, which a new timer
            // starts with; 0.1 itself is taken.
            Assert.Equal(expected, timer.frequency);
        }

        [Fact]
        public void ALoadedTimerWithADelayWaitsForItBeforeCountingDown()
        {
            // Saved in the order the config file holds: enabled before the delay.
            twitchTimer timer = (twitchTimer)new XmlSerializer(typeof(twitchTimer)).Deserialize(new StringReader(
                "<twitchTimer><isEnabled>true</isEnabled><frequency>12</frequency><delay>2</delay></twitchTimer>"));
            Timer countdown = (Timer)typeof(twitchTimer).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);
            Timer delay = (Timer)typeof(twitchTimer).GetField("delayTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);

            Assert.False(countdown.Enabled);
            Assert.True(delay.Enabled);
            // The delay is given in minutes: 2 minutes is 2 × 60 × 1000 = 120000 ms. The countdown
            // timer must stay off until the delay has passed.
            Assert.Equal(2 * 60 * 1000, delay.Interval);
            timer.isEnabled = false;
        }

        [Fact]
        public void SongDurationHasNoHourPart()
        {
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds; the expected "2:05" drops the hour,
            // leaving 3725 − 3600 = 125 seconds.
            Assert.Equal("2:05", new songRequest { duration = 3725 }.durationStr);
        }

        [Fact]
        public void PredictionStrShowsNotConnectedForTheUnsetValue()
        {
            landingPrediction prediction = new landingPrediction();
            // A new prediction holds the unset value and shows Settings.Default.NotConnectedText;
            // once a rate is set, it shows the number followed by VSpeedSuffix.
            Assert.Equal(Settings.Default.NotConnectedText, prediction.predictionStr);
            prediction.prediction = -150;
            Assert.Equal("-150" + Settings.Default.VSpeedSuffix, prediction.predictionStr);
        }
    }
}

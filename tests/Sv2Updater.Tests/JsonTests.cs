using System;
using System.Collections.Generic;
using MelvaDex.Net.MatroxRESTAPI.Types;
using MelvaDex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xunit;

namespace Sv2Updater.Tests
{
    public class JsonTests
    {
        /// <summary>
        /// The settings Program.Main installs as JsonConvert.DefaultSettings (passed here instead,
        /// so tests running at the same time are not affected).
        /// </summary>
        static JsonSerializerSettings ProgramSettings() => new JsonSerializerSettings
        {
            Converters = new List<JsonConverter> { new IsoDateTimeConverter(), new IsoTimeSpanJsonConverter() }
        };

        class Timing
        {
            public TimeSpan Duration { get; set; }
            public TimeSpan? Delay { get; set; }
        }

        [Fact]
        public void TimeSpansAreWrittenAndReadAsXsdDurations()
        {
            var json = JsonConvert.SerializeObject(new Timing { Duration = new TimeSpan(1, 30, 0), Delay = TimeSpan.FromSeconds(90) }, ProgramSettings());
            Assert.Equal("{\"Duration\":\"PT1H30M\",\"Delay\":\"PT1M30S\"}", json);

            var back = JsonConvert.DeserializeObject<Timing>("{\"Duration\":\"P1DT2H\",\"Delay\":null}", ProgramSettings());
            Assert.Equal(new TimeSpan(1, 2, 0, 0), back.Duration);
            Assert.Null(back.Delay);
        }

        [Fact]
        public void InputsReadFromTwoEqualAnswersAreFoundInAHashSetHoldingTheFirst()
        {
            const string answer = "{\"HDMIs\":[{\"Name\":\"HDMI1\",\"IsActive\":true,\"Resolution\":{\"Width\":1920,\"Height\":1080,\"Fps_num\":60000,\"Fps_denom\":1000},"
                + "\"CurrentQualityLadders\":[{\"VideoBitRate\":6000000,\"AudioBitRate\":128000,\"Resolution\":{\"Width\":1920,\"Height\":1080,\"Fps_num\":30000,\"Fps_denom\":1000}}]}],"
                + "\"AudioHistogram\":{\"HistogramCount\":4,\"Histogram\":[0,3,9,1]}}";

            var first = JsonConvert.DeserializeObject<InputsResponse>(answer, ProgramSettings());
            var second = JsonConvert.DeserializeObject<InputsResponse>(answer, ProgramSettings());

            Assert.Contains(second.HDMIs[0], new HashSet<InputsResponse.HDMIData>(first.HDMIs));
            Assert.Contains(second.AudioHistogram, new HashSet<InputsResponse.AudioHistogramInfo> { first.AudioHistogram });
        }

        [Fact]
        public void TextThatIsNotADurationIsRefused()
        {
            Assert.Throws<FormatException>(() => JsonConvert.DeserializeObject<Timing>("{\"Duration\":\"01:30:00\"}", ProgramSettings()));
        }
    }
}

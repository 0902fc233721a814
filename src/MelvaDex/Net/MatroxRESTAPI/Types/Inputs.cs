/*
 * Describes the recorder's inputs: HDMI inputs, analog audio inputs, primary video and audio
 * names, and an audio histogram, plus the GET request that returns them. The nested types override
 * Equals and GetHashCode with value semantics, so parts of two responses can be compared field by
 * field. HDMIData and QualityLevel delegate to Resolution.Equals, and array members are compared
 * element by element in order. Each hash folds its fields in a fixed order with the same shift, OR
 * and add step, so equal values produce equal hashes.
 */
using System;
using System.Linq;
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class Resolution
    {
        public uint Width { get; set; }
        public uint Height { get; set; }

        public uint Fps_num { get; set; }
        public uint Fps_denom { get; set; }

        /// <summary>
        /// Equality covers all four fields; a null argument or one of another type returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Boolean val = false;
            // The is check also accepts subclasses of Resolution.
            if (obj != null && obj is Resolution)
            {
                Resolution resolution = (Resolution)obj;
                val = this.Width == resolution.Width && this.Height == resolution.Height
                        && this.Fps_num == resolution.Fps_num && this.Fps_denom == resolution.Fps_denom;
            }
            return val;
        }

        public override int GetHashCode()
        {
            // Each step shifts the running value left by two bits, ORs in the value shifted right
            // by 30, and adds the next field. For 1920x1080 at 60/1 the steps give 1920, then
            // 7680+1080 = 8760, then 35040+60 = 35100, then 140400+1 = 140401.
            int hashcode = this.Width.GetHashCode();
            hashcode = (hashcode << 2 | hashcode >> 30) + this.Height.GetHashCode();
            hashcode = (hashcode << 2 | hashcode >> 30) + this.Fps_num.GetHashCode();
            hashcode = (hashcode << 2 | hashcode >> 30) + this.Fps_denom.GetHashCode();
            return hashcode;
        }
    }

    public class InputsResponse
    {
        public enum InputName
        {
            HDMI1,
            HDMI2,
            None
        };

        public class HDMIData
        {
            public InputName Name { get; set; }
            public Boolean IsActive { get; set; }
            public Boolean IsPassThroughActive { get; set; }
            public Resolution Resolution { get; set; }
            public bool IsAudio { get; set; }
            public QualityLevel[] CurrentQualityLadders { get; set; }

            public override bool Equals(object obj)
            {
                Boolean val = false;
                if (obj != null && obj is HDMIData)
                {
                    HDMIData data = (HDMIData)obj;
                    // Also requires the quality ladders to match entry by entry through
                    // CompareQualityLadders.
                    val = this.Name == data.Name && this.Resolution.Equals(data.Resolution)
                    && this.IsActive == data.IsActive && this.IsAudio == data.IsAudio && this.IsPassThroughActive == data.IsPassThroughActive
                    && this.CompareQualityLadders(this.CurrentQualityLadders, data.CurrentQualityLadders);
                }
                return val;
            }

            public override int GetHashCode()
            {
                int hashcode = this.Name.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.Resolution.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.IsActive.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.IsAudio.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.IsPassThroughActive.GetHashCode();
                // Ladder entries are folded with the same step starting from 0, so an empty ladder
                // adds 0.
                hashcode = (hashcode << 2 | hashcode >> 30) + this.CurrentQualityLadders.Aggregate(0, (hash, level) => (hash << 2 | hash >> 30) + level.GetHashCode());
                return hashcode;
            }

            /// <summary>
            /// Arrays of different length are unequal. Arrays of equal length must match at every
            /// index, so the same levels in another order differ, and two empty arrays are equal.
            /// </summary>
            private bool CompareQualityLadders(QualityLevel[] obj1, QualityLevel[] obj2)
            {
                if (obj1.Length == obj2.Length)
                {
                    for (int index = 0; index < obj2.Length; index++)
                    {
                        if (!obj1[index].Equals(obj2[index]))
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }
        public class QualityLevel
        {
            public uint VideoBitRate { get; set; }
            public uint AudioBitRate { get; set; }
            public Resolution Resolution { get; set; }

            public override bool Equals(object obj)
            {
                Boolean val = false;
                if (obj != null && obj is QualityLevel)
                {
                    QualityLevel data = (QualityLevel)obj;
                    // Equal when both bit rates match and the nested Resolutions are equal.
                    val = this.VideoBitRate == data.VideoBitRate && this.AudioBitRate == data.AudioBitRate && this.Resolution.Equals(data.Resolution);
                }
                return val;
            }

            public override int GetHashCode()
            {
                int hashcode = this.VideoBitRate.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.AudioBitRate.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.Resolution.GetHashCode();
                return hashcode;
            }
        }

        public enum AudioInputName
        {
            LineIn1,
            LineIn2,
            Mic
        };

        public class AnalogAudioData
        {
            public AudioInputName Name { get; set; }
            public bool IsConnected { get; set; }

            public override bool Equals(object obj)
            {
                Boolean val = false;
                if (obj != null && obj is AnalogAudioData)
                {
                    AnalogAudioData data = (AnalogAudioData)obj;
                    // Equal when the input name and the connection flag both match.
                    val = this.Name == data.Name && this.IsConnected == data.IsConnected;
                }
                return val;
            }

            public override int GetHashCode()
            {
                int hashcode = this.Name.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.IsConnected.GetHashCode();
                return hashcode;
            }
        }
        public class AudioHistogramInfo
        {
            public long HistogramCount { get; set; }
            public ushort[] Histogram { get; set; }

            public override bool Equals(object obj)
            {
                // A null argument or one of another type becomes null through the as cast, and the
                // typed overload reports null as unequal.
                return this.Equals(obj as AudioHistogramInfo);
            }

            public bool Equals(AudioHistogramInfo other)
            {
                // The counts must match, and the histograms must hold the same values in the same
                // order.
                return other != null &&
                    this.HistogramCount == other.HistogramCount &&
                    this.Histogram.SequenceEqual(other.Histogram);
            }

            public override int GetHashCode()
            {
                int hashcode = this.HistogramCount.GetHashCode();
                // Histogram values are folded in order from 0, in line with the ordered
                // SequenceEqual in Equals.
                hashcode = (hashcode << 2 | hashcode >> 30) + this.Histogram.Aggregate(0, (hash, value) => (hash << 2 | hash >> 30) + value.GetHashCode());
                return hashcode;
            }
        }
        public HDMIData[] HDMIs { get; set; }
        public AnalogAudioData[] AnalogAudios { get; set; }
        public string PrimaryVideo { get; set; }
        public string PrimaryAudio { get; set; }
        public AudioHistogramInfo AudioHistogram { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// A plain GET with no parameters that returns an InputsResponse.
    /// </summary>
    [Route("/api/recorder/v1/inputs", "GET")]
    public class InputsRequest : IReturn<InputsResponse>
    {
    }
}

/*
 * Holds one status-light setting as red, green and blue intensities plus on and off times, with a
 * range check, a member-wise copy and value equality over all five members.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace MelvaDex.Configure
{
    [DataContract]
    public class LightColor
    {
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Byte Red { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Byte Green { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Byte Blue { get; set; }

        /// <summary>
        /// Starts at 1 on a new instance; like the other members, a zero value is left out when
        /// serialized.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Byte OnTime_ds { get; set; } = 1;

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Byte OffTime_ds { get; set; }

        /// <summary>
        /// Each channel must be at most 100 and at least one channel must be non-zero, while the
        /// times are not checked; for example Red = 120 throws, and 0, 0, 0 throws.
        /// </summary>
        public void Validate()
        {
            if (Red > 100 || Red < 0)
                throw new Exception(" Red intensity is out of bounds [0,100]");
            if (Green > 100 || Green < 0)
                throw new Exception(" Green intensity is out of bounds [0,100]");
            if (Blue > 100 || Blue < 0)
                throw new Exception(" Blue intensity is out of bounds [0,100]");
            if (Red == 0 && Green == 0 && Blue == 0)
                throw new Exception(" No color is assigned");
        }


        public LightColor Copy()
        {
            return new LightColor
            {
                Red = Red,
                Green = Green,
                Blue = Blue,
                OnTime_ds = OnTime_ds,
                OffTime_ds = OffTime_ds
            };
        }

        public override Boolean Equals(Object obj)
        {
            Boolean equal = false;
            if (obj != null && obj is LightColor)
            {
                LightColor cmp = (LightColor)obj;
                equal = (this.Red == cmp.Red &&
                         this.Green == cmp.Green &&
                         this.Blue == cmp.Blue &&
                         this.OnTime_ds == cmp.OnTime_ds &&
                         this.OffTime_ds == cmp.OffTime_ds);
            }
            return equal;
        }


        /// <summary>
        /// Each step shifts the running value left two bits, ORs in its top bits moved down 30
        /// places, and adds the next member's hash; for example Red = 100, Green = 5 gives 100
        /// &lt;&lt; 2 = 400, plus 5 = 405 before Blue is added.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Red.GetHashCode();
            hash = (hash << 2 | hash >> 30) + Green.GetHashCode();
            hash = (hash << 2 | hash >> 30) + Blue.GetHashCode();
            hash = (hash << 2 | hash >> 30) + OnTime_ds.GetHashCode();
            hash = (hash << 2 | hash >> 30) + OffTime_ds.GetHashCode();
            return hash;
        }
    }
}

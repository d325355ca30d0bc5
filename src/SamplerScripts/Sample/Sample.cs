/*
 * Immutable description of one sample: identity, group, audio file path, position, duration, and
 * whether playing it should stop others in its group. Equality compares Id, Group, FilePath,
 * Duration (through Floats.AreEquals with 0.01f) and the stop-others flag, but not Position.
 */
using SamplerScripts.Utils;

namespace SamplerScripts.Sample
{
    public class Sample
    {
        public readonly string Id;
        public readonly SampleGroup Group;
        public readonly string FilePath;
        public readonly bool ShouldStopOtherSampleWithinSameGroup;
        public readonly int Position;
        public readonly float Duration;

        public Sample(string id, SampleGroup group, string filepath, int position, float duration, bool shouldStopOtherSampleWithinSameGroup = true)
        {
            Id = id;
            Group = group;
            FilePath = filepath;
            Position = position;
            Duration = duration;
            ShouldStopOtherSampleWithinSameGroup = shouldStopOtherSampleWithinSameGroup;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Comparing runtime types means an ExternalSample never equals a plain Sample with the
            // same fields.
            if (obj.GetType() != GetType())
            {
                return false; 
            }

            return Equals((Sample) obj);
        }

        /// <summary>
        /// Hashes only Id, Group and FilePath. Equal objects always agree on these, so equal
        /// samples get equal hashes, while the tolerant Duration comparison stays out of the hash.
        /// unchecked lets the multiply by 397 wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 123;
                hashCode = (hashCode*397) ^ (Id != null ? Id.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (int) Group;
                hashCode = (hashCode*397) ^ (FilePath != null ? FilePath.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            return "Sample {Id: " + Id
                + ", SampleGroup: " + Group
                + ", FilePath: " + FilePath
                + ", Position: " + Position
                + ", Duration: " + Duration
                + ", ShouldStopOtherSampleWithinSameGroup: " + ShouldStopOtherSampleWithinSameGroup + "}";
        }

        private bool Equals(Sample other)
        {
            return string.Equals(Id, other.Id) 
                && Group == other.Group
                && Floats.AreEquals(Duration, other.Duration, 0.01f)
                && string.Equals(FilePath, other.FilePath)
                && ShouldStopOtherSampleWithinSameGroup == other.ShouldStopOtherSampleWithinSameGroup;
        }
    }
}

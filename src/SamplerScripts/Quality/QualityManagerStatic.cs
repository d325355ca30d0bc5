/*
 * Picks a quality level once, in the constructor, and returns that same value afterwards. The
 * Android rule is applied whatever the platform.
 */
using UnityEngine;

namespace SamplerScripts.Quality
{
    public class QualityManagerStatic : QualityManager
    {
        private readonly QualityOption _qualityOption;

        public QualityManagerStatic()
        {
            _qualityOption = ComputeQualityOption();
        }

        public QualityOption GetQualityOption()
        {
            return _qualityOption;
        }

        private QualityOption ComputeQualityOption()
        {
            return ComputeQualityOptionForAndroid();
        }

        /// <summary>
        /// Low when system memory is under 1000 MB or graphics memory is 256 MB or less. Example:
        /// 2048 MB RAM with 512 MB video gives Normal, and 3000 MB with 256 MB gives Low.
        /// </summary>
        private static QualityOption ComputeQualityOptionForAndroid()
        {
            if (SystemInfo.systemMemorySize < 1000 ||
                SystemInfo.graphicsMemorySize <= 256)
            {
                return QualityOption.Low;
            }

            return QualityOption.Normal;
        }
    }
}

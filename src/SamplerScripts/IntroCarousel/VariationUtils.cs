/*
 * Translates between the variation strings used by the A/B service and the VariationsValue enum
 * used by the slides. The public methods delegate to the Android tables, and the iOS tables hold
 * the other platform's mapping, where control means the video. Within a platform's tables, each
 * supported string and value map to each other, so a value turned into a string and back comes out
 * unchanged. A variation of the other platform throws a plain Exception, and anything unknown
 * throws an ArgumentException.
 */
using System;
using UnityEngine;

namespace SamplerScripts.IntroCarousel
{
    public static class VariationUtils
    {
        public static VariationsValue GetDefaultVariationValue()
        {
            // VariationImageAndroid, which the Android table names control.
            return VariationsValue.VariationImageAndroid;
        }

        public static VariationsValue GetVariationValueForString(string variation)
        {
            return GetVariationValueForStringAndroid(variation);
        }

        public static string GetStringForVariationValue(VariationsValue variation)
        {
            return GetStringForVariationValueAndroid(variation);
        }

        /// <summary>
        /// A null string also falls to the default case and throws. The web manager catches any
        /// Exception, so both kinds of throw end in its failure value there.
        /// </summary>
        private static VariationsValue GetVariationValueForStringAndroid(string variation)
        {
            switch (variation)
            {
                case "control":
                    return VariationsValue.VariationImageAndroid;
                case "carousel_image":
                    // carousel_image names the iOS image variation in the iOS table, so it is
                    // refused here.
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case "carousel_image_001":
                    return VariationsValue.VariationImage001Android;
                case "carousel_image_002":
                    return VariationsValue.VariationImage002Android;
                default:
                    throw new ArgumentException("Unknown variation " + variation);
            }
        }

        /// <summary>
        /// Mirror of the Android table: control selects the video and carousel_image the iOS image,
        /// while the two numbered Android images are refused.
        /// </summary>
        private static VariationsValue GetVariationValueForStringIos(string variation)
        {
            switch (variation)
            {
                case "control":
                    return VariationsValue.VariationVideoIos;
                case "carousel_image":
                    return VariationsValue.VariationImageIos;
                case "carousel_image_001":
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case "carousel_image_002":
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                default:
                    throw new ArgumentException("Unknown variation " + variation);
            }
        }

        /// <summary>
        /// Both iOS values throw, so a VariationsValue from the iOS table can't be turned into a
        /// string on this platform.
        /// </summary>
        private static string GetStringForVariationValueAndroid(VariationsValue variation)
        {
            switch (variation)
            {
                case VariationsValue.VariationVideoIos:
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case VariationsValue.VariationImageIos:
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case VariationsValue.VariationImageAndroid:
                    return "control";
                case VariationsValue.VariationImage001Android:
                    return "carousel_image_001";
                case VariationsValue.VariationImage002Android:
                    return "carousel_image_002";
                default:
                    throw new ArgumentException("Unknown variation " + variation);
            }
        }

        private static string GetStringForVariationValueIos(VariationsValue variation)
        {
            switch (variation)
            {
                case VariationsValue.VariationVideoIos:
                    return "control";
                case VariationsValue.VariationImageIos:
                    return "carousel_image";
                case VariationsValue.VariationImageAndroid:
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case VariationsValue.VariationImage001Android:
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                case VariationsValue.VariationImage002Android:
                    throw new Exception("This variation of TestAB isn't supported by this platform!");
                default:
                    throw new ArgumentException("Unknown variation " + variation);
            }
        }
    }
}

/*
 * Maps a pack type string from the raw data to SamplePackType by exact, case-sensitive match;
 * anything else, null included, throws ArgumentException.
 */
using System;

namespace SamplerScripts.Sample
{
  public static class SamplePackTypeUtils
  {
    public static SamplePackType GetSamplePackTypeForStringType(string samplePackType)
    {
      switch (samplePackType)
      {
        case "Free":
          return SamplePackType.Free;
        case "Premium":
          return SamplePackType.Premium;
        case "Vip":
          return SamplePackType.Vip;
        default:
          throw new ArgumentException("Unknown type id " + samplePackType);
      }
    }
  }
}

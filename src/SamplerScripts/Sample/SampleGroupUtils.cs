/*
 * Maps a group name from the sample data to its SampleGroup value by exact, case-sensitive match;
 * any other string, null included, throws ArgumentException.
 */
using System;
using JetBrains.Annotations;
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.Sample
{
  public static class SampleGroupUtils
  {
    public static SampleGroup GetSampleGroupForGroupName(string groupName)
    {
      switch (groupName)
      {
        case "Bass":
          return SampleGroup.Bass;
        case "Lead":
          return SampleGroup.Lead;
        case "Drums":
          return SampleGroup.Drums;
        case "Fx":
          return SampleGroup.Fx;
        case "Fx1":
          return SampleGroup.Fx1;
        case "Fx2":
          return SampleGroup.Fx2;
        case "Fx3":
          return SampleGroup.Fx3;
        case "Fx4":
          return SampleGroup.Fx4;
        case "Fx5":
          return SampleGroup.Fx5;
        case "Fx6":
          return SampleGroup.Fx6;
        default:
          // For example "fx1" fails here because matching is case-sensitive; only "Fx1" maps to
          // SampleGroup.Fx1.
          throw new ArgumentException("Unknown group id " + groupName);
      }
    }
  }
}

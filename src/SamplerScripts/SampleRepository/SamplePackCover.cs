/*
 * Unity asset that pairs a sample pack id with its cover sprite and can be created from the
 * editor's asset menu or from code. CreateNewFilledInstance builds it through
 * ScriptableObject.CreateInstance, then fills both fields, and requires a non-null id.
 */
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.SampleRepository
{
  [CreateAssetMenu(fileName = "SamplePackCover", menuName = "BRAROTIASampler/SamplePackCover")]
  public class SamplePackCover : ScriptableObject
  {
    public string SamplePackId;
    public Sprite Image;

    public SamplePackCover(string samplePackId, Sprite image)
    {
      SamplePackId = samplePackId;
      Image = image;
    }

    public static SamplePackCover CreateNewFilledInstance(string samplePackId, Sprite image)
    {
      Precondition.CheckNotNull(samplePackId);

      var samplePackCover = CreateInstance<SamplePackCover>();
      samplePackCover.SamplePackId = samplePackId;
      samplePackCover.Image = image;
      return samplePackCover;
    }
  }
}

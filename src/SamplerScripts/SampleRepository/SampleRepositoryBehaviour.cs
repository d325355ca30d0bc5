/*
 * Gathers every sample pack and cover when the component wakes, first from the serialized patch
 * list and then from the additional content provider, and serves them to the rest of the app.
 * Packs are reordered by the provider's order list, then checked for unique ids and valid fields,
 * so bad data fails in Awake rather than later. Covers are looked up by pack id on demand and are
 * not checked against the packs.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;
using SamplerScripts.AdditionalContent;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SamplerScripts.SampleRepository
{
  public class SampleRepositoryBehaviour : MonoBehaviour, SampleRepository
  {
    [SerializeField]private PatchDataList _patchDataList;

    private List<SamplePack> _samplePacks;
    private List<SamplePackCover> _samplePackCovers;

    private void Awake()
    {
      _samplePackCovers = new List<SamplePackCover>();
      _samplePacks = new List<SamplePack>();
      // Patch packs and covers are added in patch order, before any external content.
      for (int i = 0; i < _patchDataList.Patches.Count; i++)
      {
        var patchData = _patchDataList.Patches[i];
        _samplePacks.AddRange(patchData.GetSamplePacks());
        _samplePackCovers.AddRange(patchData.GetSamplePackCovers());
      }

      AdditionalContentProvider additionalContentProvider = ApplicationGraph.GetAdditionalContentProvider();
      List<SamplePackCover> samplePackCovers = additionalContentProvider.GetAdditionalSamplePackCovers();
      List<ExternalSamplePack> samplePacks = additionalContentProvider.GetAdditionalSamplePacks();
      List<string> samplePackOrder = additionalContentProvider.GetSamplePackOrder();

      foreach (ExternalSamplePack samplePack in samplePacks)
      {
        _samplePacks.Add(samplePack);
      }

      // Sorting runs after the external packs are appended, so the order list can place them among
      // the patch packs.
      OrderSamplePacks(samplePackOrder, _samplePacks);
      _samplePackCovers.AddRange(samplePackCovers);

      // Uniqueness is checked across patch and external packs together, so an external pack that
      // reuses a patch pack's id throws here.
      CheckIfAllSamplePackIdsAreUnique(_samplePacks);

      for (int i = 0; i < _samplePacks.Count; i++)
      {
        var samplePack = _samplePacks[i];
        CheckIfSamplePackValid(samplePack);
      }
    }

    [System.Diagnostics.Contracts.Pure]
    public List<SamplePack> GetAllSamplePacks()
    {
      // Returns a copy of the list built in Awake; calling this before Awake has run finds the
      // field unset and throws.
      return new List<SamplePack>(_samplePacks);
    }

    public SamplePackCover GetCover(string samplePackId)
    {
      // Linear scan that returns the first cover whose id matches; with no match it throws instead
      // of returning null.
      foreach (var samplePackCover in _samplePackCovers)
      {
        if (samplePackCover.SamplePackId == samplePackId)
        {
          return samplePackCover;
        }
      }

      throw new ArgumentException("Unknow sample pack id : " + samplePackId);
    }

    private static void OrderSamplePacks(List<string> samplePackOrder, List<SamplePack> notOrderedSamplePacks)
    {
      // With an empty order list the packs keep their loading order.
      if (samplePackOrder.Count == 0)
        return;

      notOrderedSamplePacks.Sort
      (
        (pack1, pack2) =>
        {
          //Note: the ids that are not found will be placed at the end of the collection
          int index1 = samplePackOrder.IndexOf(pack1.Id);
          int index2 = samplePackOrder.IndexOf(pack2.Id);
          // Ids missing from the order list get int.MaxValue, so with order ["B", "A"] the packs
          // A, C, B become B, A, C. List.Sort is not stable, so packs absent from the order list
          // may swap places among themselves.
          index1 = index1 != -1 ? index1 : int.MaxValue;
          index2 = index2 != -1 ? index2 : int.MaxValue;

          return index1.CompareTo(index2);
        }
      );
    }

    private static void CheckIfSamplePackValid(SamplePack samplePack)
    {
      if (samplePack.Genre == null || samplePack.Title == null)
      {
        throw new ArgumentException("Pack " + samplePack.Id + " is not valid");
      }

      var samples = samplePack.Samples;
      var positions = new Dictionary<int,string>();
      for (int i = 0; i < samples.Count; i++)
      {
        CheckIfSampleIsValid(samples[i]);
      
        var sample = samples[i];
        // Positions must be unique within a pack; the message names both clashing files and the
        // shared position.
        if (positions.ContainsKey(sample.Position))
        {
          throw new ArgumentException("Two sample with the same position " + positions[sample.Position] + " and " + sample.FilePath + " at position "+ sample.Position);
        }
        positions.Add(sample.Position, sample.FilePath);
      }
    }

    private static void CheckIfAllSamplePackIdsAreUnique(List<SamplePack> samplePacks)
    {
      int samplePacksCount = samplePacks.Count;
      var samplePacksIds= new Dictionary<string,SamplePack>(samplePacksCount);
      for (int i = 0; i < samplePacksCount; i++)
      {
        var samplePack = samplePacks[i];
        if (samplePacksIds.ContainsKey(samplePack.Id))
        {
          throw new ArgumentException("Duplicate sample pack for id " + samplePack.Id);
        }
        samplePacksIds.Add(samplePack.Id, samplePack);
      }
    }

    private static void CheckIfSampleIsValid(Sample.Sample sample)
    {
      // The group cast rejects enum values below 1, so a group whose underlying value is 0 counts
      // as invalid.
      if (string.IsNullOrEmpty(sample.Id) || string.IsNullOrEmpty(sample.FilePath) || (int) sample.Group < 1)
      {
        throw new ArgumentException("Sample " + sample.Id + " not valid. Sample: " + sample);
      }
    }

  }
}

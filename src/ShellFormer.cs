/*
 * Grows a map shell on a 1000 by 1000 integer canvas by placing presets and linking them at
 * joints. Generate clears the canvas, draws a volume budget, puts the first loaded preset at the
 * centre, then keeps picking a placed preset with free joints and tries to attach a fitting
 * candidate until the budget is spent or no joints remain. Canvas holds cell codes and
 * PresetCanvas the preset owning each room cell or joint; both are public for later stages.
 * LoadData fills the preset list with the generated variants of every prefab under the MapPresets
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlvoRo
{
public class ShellFormer : Singleton<ShellFormer>
{
  public const int CanvasWidth = 1000;
  public const int CanvasHeight = 1000;

  /// <summary>
  /// Indexed as [x, y].
  /// </summary>
  public readonly int[,] Canvas = new int[CanvasWidth, CanvasHeight];
  public readonly Preset[,] PresetCanvas = new Preset[CanvasWidth, CanvasHeight];
  private readonly List<Preset> _mapPresets = new List<Preset>();
  private readonly List<InsertedPreset> _insertedPresets = new List<InsertedPreset>();

  private Configuration _config;
  private int _maxVolume;

  /// <summary>
  /// Recomputed over every inserted preset on each read, in the loop condition and in
  /// TryJoinPreset.
  /// </summary>
  private int TotalInsertedPresetsVolume => _insertedPresets
    .Sum(preset => preset.OriginalPreset.Volume);

  public void Generate(Configuration config)
  {
    SetConfig(config);
    PrepareForGeneration();
    // The first loaded preset is always the start piece; an empty preset list throws here.
    ApplyPreset(500, 500, _mapPresets[0]);

    // The join budget equals the volume budget and drops only on a successful join, so failed
    // attempts do not use it up.
    var doorCount = _maxVolume;

    // A failed TryJoinPreset clears that preset's joints, so HasFreeJoints filters it out next time.
    // If no preset has free joints, growth stops short of the budget.
    while (doorCount > 0 && TotalInsertedPresetsVolume < _maxVolume)
    {
      var list = _insertedPresets.Where(x => x.HasFreeJoints()).ToList();
      if (list.Count == 0)
        break;

      if (TryJoinPreset(list.GetRandomElement()))
        --doorCount;
    }

    // Joint cells that never got a neighbour are cleared once growth ends.
    RemoveUnusedJoints();
  }

  private void SetConfig(Configuration config)
  {
    _config = config;

    if (!_config.IsCorrectlyConfiguried())
      throw new Exception("Map Configuration wasnt well configurated!");
  }

  private void PrepareForGeneration()
  {
    for (var i = 0; i < CanvasHeight; i++)
    for (var j = 0; j < CanvasWidth; j++)
    {
      Canvas[j, i] = Preset.EmptyCell;
      PresetCanvas[j, i] = null;
    }

    _insertedPresets.Clear();
    // Random.Range with ints excludes the maximum, so +1 makes VolumeMax reachable: min 10 and max
    // 15 give 10 to 15.
    _maxVolume = Random.Range(_config.VolumeMin, _config.VolumeMax + 1);
  }

  private bool TryJoinPreset(InsertedPreset insertedPreset)
  {
    var horOption = new List<AvailablePreset>();
    var verOption = new List<AvailablePreset>();

    // Only candidates that still fit in the remaining volume are tried.
    var maxCurrentVolume = _maxVolume - TotalInsertedPresetsVolume;

    foreach (var originalPreset in _mapPresets.Where(x => x.Volume <= maxCurrentVolume))
    {
      // Every free joint of the placed preset is paired with every joint of the candidate, and
      // each pairing that fits becomes an option.
      if (originalPreset.HorizontalJoints.Count > 0)
        foreach (var point in insertedPreset.HorizontalJoints)
          foreach (var junction in originalPreset.HorizontalJoints)
          {
            if (!CanApplyPreset(insertedPreset, originalPreset, point, junction))
              continue;

            var availablePreset = new AvailablePreset(point, junction, originalPreset);
            horOption.Add(availablePreset);
          }

      if (originalPreset.VerticalJoints.Count <= 0)
        continue;

      foreach (var point in insertedPreset.VerticalJoints)
        foreach (var junction in originalPreset.VerticalJoints)
        {
          if (!CanApplyPreset(insertedPreset, originalPreset, point, junction))
            continue;

          var availablePreset = new AvailablePreset(point, junction, originalPreset);
          verOption.Add(availablePreset);
        }
    }

    var hasHorizontal = horOption.Count > 0;
    var hasVertical = verOption.Count > 0;

    // A preset with no fitting option loses all its joints, so it is never picked again.
    if (!hasVertical && !hasHorizontal)
    {
      insertedPreset.HorizontalJoints.Clear();
      insertedPreset.VerticalJoints.Clear();
      return false;
    }

    // Vertical is used when it is the only kind of option, otherwise a coin flip decides.
    var vertical = hasVertical && (!hasHorizontal || Random.value > 0.5f);

    AvailablePreset preset;
    if (vertical)
    {
      preset = GetAvailablePreset(verOption);
      // The used joint is removed so it cannot be offered again.
      insertedPreset.VerticalJoints.Remove(preset.InsertJoint);
    }
    else
    {
      preset = GetAvailablePreset(horOption);
      insertedPreset.HorizontalJoints.Remove(preset.InsertJoint);
    }

    // The candidate is aligned so its joint lines up with the placed joint. Example: placed X 500,
    // insert joint X1 0, candidate joint X1 3 gives startX 497; with X1 0 the offset is -1, so it
    // lands at 496.
    var startX = insertedPreset.X + preset.InsertJoint.X1 - preset.PresetJoint.X1;
    var startY = insertedPreset.Y + preset.InsertJoint.Y1 - preset.PresetJoint.Y1;
    var xOffset = 0;
    var yOffset = 0;
    if (vertical)
    {
      // A joint at coordinate 0 pushes the new piece toward negative coordinates; any other value
      // pushes it toward positive ones.
      if (preset.InsertJoint.Y1 == 0)
        yOffset--;
      else
        yOffset++;
    }
    else
    {
      if (preset.InsertJoint.X1 == 0)
        xOffset--;
      else
        xOffset++;
    }

    ApplyPreset(startX + xOffset, startY + yOffset, preset.Preset);

    var jointX = insertedPreset.X + preset.InsertJoint.X1;
    var jointY = insertedPreset.Y + preset.InsertJoint.Y1;

    // Writes the junction at the joint cell and at the next cell in the same direction, bridging
    // the gap left by the offset.
    ApplyJoint(jointX, jointY, vertical, xOffset, yOffset);
    return true;
  }

  /// <summary>
  /// Checks every cell of the candidate's footprint at the offset TryJoinPreset will use. A cell may
  /// be covered if the canvas is empty or an unused joint. A -3 canvas cell only accepts -3, -1 or
  /// -2 from the candidate. Indexes are not clamped, so placements near the grid edge can go out of
  /// range.
  /// </summary>
  private bool CanApplyPreset(InsertedPreset insertedPreset, Preset preset, JunctionPoint insertedJoint,
    JunctionPoint presetJoint)
  {
    if (insertedJoint.IsVertical != presetJoint.IsVertical)
      return false;

    var xOffset = 0;
    var yOffset = 0;

    if (!insertedJoint.IsVertical)
    {
      if (insertedJoint.Y1 == 0)
        yOffset--;
      else
        yOffset++;
    }
    else
    {
      if (insertedJoint.X1 == 0)
        xOffset--;
      else
        xOffset++;
    }

    var offsetX = insertedPreset.X + insertedJoint.X1 - presetJoint.X1 + xOffset;
    var offsetY = insertedPreset.Y + insertedJoint.Y1 - presetJoint.Y1 + yOffset;

    for (var i = 0; i < preset.Height; i++)
    for (var j = 0; j < preset.Width; j++)
    {
      var canvasElement = Canvas[offsetX + j, offsetY + i];

      if (canvasElement == Preset.Filler)
      {
        var bodyElement = preset.Body[j, i];
        if (bodyElement == Preset.Filler || bodyElement == Preset.JointVert || bodyElement == Preset.JointHoriz)
          continue;
      }
      else if (canvasElement == Preset.EmptyCell || canvasElement == Preset.JointVert || canvasElement == Preset.JointHoriz)
        continue;

      return false;
    }

    return true;
  }

  private void ApplyPreset(int startX, int startY, Preset mapPreset)
  {
    mapPreset.FixType();
    for (var i = 0; i < mapPreset.Height; i++)
    for (var j = 0; j < mapPreset.Width; j++)

    {
      // Coordinates are clamped to the canvas, so cells past an edge are written onto the border
      // row or column, while the InsertedPreset below keeps the unclamped start.
      var x = Mathf.Clamp(startX + j, 0, 999);
      var y = Mathf.Clamp(startY + i, 0, 999);
      // Empty and joint cells in the body are skipped, so they never overwrite what the canvas
      // already holds.
      if (mapPreset.Body[j, i] == Preset.EmptyCell || mapPreset.Body[j, i] == Preset.JointVert || mapPreset.Body[j, i] == Preset.JointHoriz)
        continue;

      Canvas[x, y] = mapPreset.Body[j, i];
      // Only codes of 1 or more record their owning preset in PresetCanvas.
      if (mapPreset.Body[j, i] >= 1)
        PresetCanvas[x, y] = mapPreset;
    }

    _insertedPresets.Add(new InsertedPreset(mapPreset, startX, startY));
  }

  private void ApplyJoint(int x, int y, bool isVertical, int xOffset, int yOffset)
  {
    var junction = Preset.CreateJunction(isVertical);

    Canvas[x, y] = (int) junction.Type;
    PresetCanvas[x, y] = junction;

    Canvas[x + xOffset, y + yOffset] = (int) junction.Type;
    PresetCanvas[x + xOffset, y + yOffset] = junction;
  }

  /// <summary>
  /// Scans the whole canvas and clears every cell still holding a joint code, in both arrays.
  /// </summary>
  private void RemoveUnusedJoints()
  {
    for (var i = 0; i < CanvasHeight; i++)
    for (var j = 0; j < CanvasWidth; j++)
      if (Canvas[j, i] == Preset.JointVert ||
          Canvas[j, i] == Preset.JointHoriz)
      {
        Canvas[j, i] = Preset.EmptyCell;
        PresetCanvas[j, i] = null;
      }
  }

  private AvailablePreset GetAvailablePreset(List<AvailablePreset> presets)
  {
    //Apply for room tipe params
    var presetUsage = new Dictionary<PresetKind, int>(_config.PresetUsageRates);
    List<AvailablePreset> list = null;
    while (presetUsage.Count > 0)
    {
      // A kind is drawn from a copy of the usage rates; if no option has that kind it is removed
      // and another is drawn, then the option is picked by preset weight.
      var kind = DropManager<PresetKind>.GenerateDrop(presetUsage);
      list = presets.Where(x => x.Preset.PresetKind == kind).ToList();

      if (list.Count > 0)
        break;

      presetUsage.Remove(kind);
    }

    return DropManager<AvailablePreset>.GenerateDrop(list, preset => preset.Preset.Weight);
  }

  protected override void LoadData()
  {
    // The order of the loaded variants decides which preset becomes _mapPresets[0], the start
    // piece.
    var prefabs = Resources.LoadAll<PresetPrefab>("MapPresets");
    _mapPresets.Clear();
    _mapPresets.AddRange(prefabs.SelectMany(Preset.GenerateVariants));
  }
}
}

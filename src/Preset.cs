/*
 * Models a preset as a grid Body[x, y] of cell codes: positive values are occupied cells,
 * negatives are joints or filler. GenerateVariants builds the prefab's preset plus each distinct
 * mirror and rotation, then computes each variant's joint pairs and occupied bounding box and
 * splits the prefab weight evenly among the variants. CreateJunction builds standalone two-cell
 * junction presets. Clone deep-copies the body and lists, so variants derived from one another
 * never share a grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlvoRo
{
    public partial class Preset
    {
        /// <summary>
        /// Starts with weight 1 and empty joint lists; CreateJunction relies on these values, since
        /// it never computes joints.
        /// </summary>
        private Preset()
        {
            Weight = 1;
            HorizontalJoints = new List<JunctionPoint>();
            VerticalJoints = new List<JunctionPoint>();
        }

        /// <summary>
        /// InnerWidth and InnerHeight stay 0 until CalculateJointsAndInnerSize runs.
        /// </summary>
        private Preset(PresetPrefab preset) : this()
        {
            Width = preset.Width;
            Height = preset.Height;
            Volume = preset.Value;
            Body = (int[,])preset.Body.Clone();
            Type = preset.Type;
            PresetKind = Type.GetKind();
            Weight = preset.Weight;
        }

        public ExplorableType Type { get; private set; }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public int Volume { get; private set; }

        public float Weight { get; private set; }
        public PresetKind PresetKind { get; private set; }

        public int[,] Body { get; private set; }
        public List<JunctionPoint> HorizontalJoints { get; private set; }
        public List<JunctionPoint> VerticalJoints { get; private set; }

        public int InnerWidth { get; private set; }
        public int InnerHeight { get; private set; }

        /// <summary>
        /// Rewrites every cell holding 1 or any IsProper type code to this preset's own type code.
        /// Empty, joint and filler cells are left as they are.
        /// </summary>
        public void FixType()
        {
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    var item = (ExplorableType)Body[x, y];

                    if (!item.IsProper() && Body[x, y] != 1)
                    {
                        continue;
                    }

                    Body[x, y] = (int)Type;
                }
            }
        }

        private void CalculateJointsAndInnerSize()
        {
            HorizontalJoints.Clear();
            VerticalJoints.Clear();

            // Every cell of 1 or more counts as occupied. For example, occupied columns 1 to 3
            // give InnerWidth 3. With no occupied cell, the minimum stays int.MaxValue and both
            // sizes come out hugely negative.
            var minX = int.MaxValue;
            var maxX = 0;
            var minY = int.MaxValue;
            var maxY = 0;

            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    if (Body[x, y] >= 1)
                    {
                        if (minX > x)
                            minX = x;
                        if (minY > y)
                            minY = y;
                        if (maxX < x)
                            maxX = x;
                        if (maxY < y)
                            maxY = y;
                    }

                    // A -1 cell whose right neighbour is also -1 forms one pair, and a -2 cell
                    // with a -2 directly below forms another. Three -1 cells in a row therefore
                    // give two overlapping pairs.
                    if (Body[x, y] == JointVert && x + 1 < Width && Body[x + 1, y] == JointVert)
                    {
                        VerticalJoints.Add(new JunctionPoint(x, y, x + 1, y));
                    }
                    else if (Body[x, y] == JointHoriz && y + 1 < Height && Body[x, y + 1] == JointHoriz)
                    {
                        HorizontalJoints.Add(new JunctionPoint(x, y, x, y + 1));
                    }
                }
            }
            InnerWidth = maxX - minX + 1;
            InnerHeight = maxY - minY + 1;
        }

        /// <summary>
        /// Mirrors left to right: new column x reads old column Width-1-x. Cell codes and Type are
        /// unchanged, so only the geometry flips.
        /// </summary>
        private Preset Reverse()
        {
            var result = Clone();
            var temp = result.Body;
            result.Body = new int[Width, Height];

            for (var x = 0; x < result.Width; x++)
            {
                for (var y = 0; y < result.Height; y++)
                {
                    result.Body[x, y] = temp[result.Width - x - 1, y];
                }
            }

            return result;
        }

        /// <summary>
        /// The dimensions are swapped, and the new cell (x, y) reads old (y, newWidth-1-x). For
        /// example, a 3×2 body becomes 2×3, and the new (0,0) comes from old (0,1).
        /// </summary>
        private Preset RotateRight()
        {
            var result = Clone();
            result.Height = Width;
            result.Width = Height;
            var temp = result.Body;
            result.Body = new int[Height, Width];

            for (var x = 0; x < result.Width; x++)
            {
                for (var y = 0; y < result.Height; y++)
                {
                    result.Body[x, y] = temp[y, result.Width - 1 - x];

                    // A side-by-side pair turns into a stacked pair, so the two joint codes trade
                    // places. This keeps the pairing rules in CalculateJointsAndInnerSize matching
                    // the rotated geometry.
                    if (result.Body[x, y] == JointVert)
                    {
                        result.Body[x, y] = JointHoriz;
                    }
                    else if (result.Body[x, y] == JointHoriz)
                    {
                        result.Body[x, y] = JointVert;
                    }
                }
            }

            result.Type = result.Type.Rotate();

            return result;
        }

        private Preset Clone()
        {
            // MemberwiseClone copies the scalars; the grid and the lists are copied so that edits
            // to the clone leave this preset alone. The JunctionPoint objects themselves are
            // shared.
            var result = (Preset)MemberwiseClone();
            result.Body = (int[,])Body.Clone();
            result.HorizontalJoints = new List<JunctionPoint>(HorizontalJoints);
            result.VerticalJoints = new List<JunctionPoint>(VerticalJoints);
            result.Weight = Weight;
            return result;
        }

        /// <summary>
        /// Compares only the size and every cell. Type and Weight are ignored. Being a private
        /// overload, it leaves object.Equals untouched.
        /// </summary>
        private bool Equals(Preset other)
        {
            if (Width != other.Width || Height != other.Height)
            {
                return false;
            }

            for (var i = 0; i < Width; i++)
            {
                for (var j = 0; j < Height; j++)
                {
                    if (Body[i, j] != other.Body[i, j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Prints the rows separated by spaces: '.' is empty, '+' is JointVert, and 'X' is anything
        /// else, JointHoriz and Filler included. Trim drops the trailing separator.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();

            for (var i = 0; i < Height; i++)
            {
                for (var j = 0; j < Width; j++)
                {
                    var item = Body[j, i];

                    if (item == EmptyCell)
                    {
                        result.Append(".");
                        continue;
                    }

                    if (item == JointVert)
                    {
                        result.Append("+");
                        continue;
                    }

                    result.Append("X");
                }
                result.Append(" ");
            }

            return result.ToString().Trim();
        }

        public static Preset CreateJunction(bool isVertical)
        {
            var result = new Preset();
            // A vertical junction is 1 wide and 2 tall and filled with JointVert; a horizontal one
            // is 2×1 and filled with JointHoriz. Its inner size equals its full size, and its
            // joint lists stay empty.
            var width = isVertical ? 1 : 2;
            var height = isVertical ? 2 : 1;
            result.Body = new int[width, height];

            result.Width = result.InnerWidth = width;
            result.Height = result.InnerHeight = height;

            for (var i = 0; i < result.Height; i++)
            {
                for (var j = 0; j < result.Width; j++)
                {
                    result.Body[j, i] = isVertical ? JointVert : JointHoriz;
                }
            }

            result.Type = isVertical ? ExplorableType.JunctionVert : ExplorableType.JunctionHoriz;
            return result;
        }

        /// <summary>
        /// Produces at most eight variants: the original, its mirror, and three successive
        /// rotations each with its mirror. Any variant whose body equals one already kept is
        /// dropped. A fully symmetric rotatable square therefore yields one variant, while an
        /// asymmetric shape can yield all eight.
        /// </summary>
        public static List<Preset> GenerateVariants(PresetPrefab prefab)
        {
            var main = new Preset(prefab);
            var variants = new List<Preset>
            {
                main
            };

            if (prefab.IsReversable || prefab.IsRotatable)
            {
                if (prefab.IsReversable)
                {
                    var reversed = main.Reverse();
                    if (!reversed.Equals(main))
                    {
                        variants.Add(reversed);
                    }
                }

                if (prefab.IsRotatable)
                {
                    var temp = main.Clone();
                    for (var i = 0; i < 3; i++)
                    {
                        // Each pass rotates the previous result, giving quarter, half and
                        // three-quarter turns; corridor types flip orientation on every step.
                        temp = temp.RotateRight();
                        if (variants.All(x => !x.Equals(temp)))
                        {
                            variants.Add(temp);
                        }

                        if (!prefab.IsReversable)
                            continue;

                        var reversed = temp.Reverse();
                        if (variants.All(x => !x.Equals(reversed)))
                        {
                            variants.Add(reversed);
                        }
                    }
                }
            }
            // Joints are computed only after all transforms, so the stale joint lists copied by
            // Clone are replaced.
            foreach (var variant in variants)
            {
                variant.CalculateJointsAndInnerSize();
                // Dividing by the count keeps the prefab's total weight unchanged. For example,
                // weight 1 over 8 variants gives 0.125 each.
                variant.Weight /= variants.Count;
            }

            return variants;
        }
    }
}

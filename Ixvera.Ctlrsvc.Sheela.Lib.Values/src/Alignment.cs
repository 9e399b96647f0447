/*
 * Describes where content sits inside a box as an immutable pair of horizontal and vertical
 * alignment values, with nine shared presets, value equality, and numeric factors for placement
 * arithmetic. ToFactors turns the pair into fractions of the box: horizontal runs from 0 at Left
 * to 1 at Right, and vertical from 0 at Bottom to 1 at Top. SwapHorizontal and SwapVertical mirror
 * one axis and return a new instance, or the same instance when that axis is Center. The SwapOver
 * overloads choose which axis to mirror from a binding edge or a leaf edge.
 */
using System;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Alignment
    {
        public HorizontalAlignment Horizontal { get; }
        public VerticalAlignment Vertical { get; }
        public Alignment(HorizontalAlignment horizontal, VerticalAlignment vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        
        /// <summary>
        /// Maps Left, Center and Right to 0, 0.5 and 1; any other enum value, such as a cast
        /// integer, throws.
        /// </summary>
        private static double ToFactor(HorizontalAlignment a)
        { 
            switch (a)
            {
                    case HorizontalAlignment.Left:   return 0.0;
                    case HorizontalAlignment.Center: return 0.5;
                    case HorizontalAlignment.Right:  return 1.0;
            }
            throw new InvalidOperationException("Unknown horizontal alignment" + a);
        }

        /// <summary>
        /// Top is 1 and Bottom is 0, so the factor measures upward from the bottom edge; any other
        /// value throws.
        /// </summary>
        private static double ToFactor(VerticalAlignment a)
        { 
            switch (a)
            {
                    case VerticalAlignment.Top:    return 1.0;
                    case VerticalAlignment.Center: return 0.5;
                    case VerticalAlignment.Bottom: return 0.0;
            }
            throw new InvalidOperationException("Unknown vertical alignment" + a);
        }

        /// <summary>
        /// Returns a fresh two-element array with the horizontal factor first; e.g. RightTop gives
        /// [1.0, 1.0] and CenterBottom gives [0.5, 0.0].
        /// </summary>
        public double[] ToFactors() { return new[] { ToFactor(Horizontal), ToFactor(Vertical) }; }


        /// <summary>
        /// Shared presets; the type has only getters, so one instance serves every caller.
        /// </summary>
        public static readonly Alignment LeftTop = new Alignment(HorizontalAlignment.Left,VerticalAlignment.Top);
        public static readonly Alignment CenterTop = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Top);
        public static readonly Alignment RightTop = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Top);
        public static readonly Alignment LeftCenter = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Center);
        public static readonly Alignment CenterCenter = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Center);
        public static readonly Alignment RightCenter = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Center);
        public static readonly Alignment LeftBottom = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Bottom);
        public static readonly Alignment CenterBottom = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Bottom);
        public static readonly Alignment RightBottom = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Bottom);


        public override string ToString()
        {
            return $"Alignment(h:{Horizontal}, v:{Vertical})";
        }


        #region equality and hashcode
        public override bool Equals(object obj)
        {
            return Equals(obj as Alignment);
        }
        /// <summary>
        /// Equal only when the run-time types match exactly and both axes are equal; a null
        /// argument gives false.
        /// </summary>
        public bool Equals(Alignment p)
        {
            // If parameter is null return false.
            if (p == null)
                return false;
            // Optimization for a common success case.
            if (ReferenceEquals(this, p))
                return true;
            // If run-time types are not exactly the same, return false.
            if (GetType() != p.GetType())
                return false;
            
            return Horizontal == p.Horizontal && Vertical == p.Vertical;
        }

        /// <summary>
        /// Sums the two enum hashes, so equal alignments hash alike, though different pairs may
        /// collide.
        /// </summary>
        public override int GetHashCode()
        {
            return Horizontal.GetHashCode() + Vertical.GetHashCode();
        }      
        #endregion

        /// <summary>
        /// A Left or Right edge mirrors the horizontal axis and a Top or Bottom edge mirrors the
        /// vertical one; any other edge value returns this unchanged.
        /// </summary>
        public Alignment SwapOver(BindingEdge bindingEdge)
        {
            switch (bindingEdge)
            {
                case BindingEdge.Left:
                case BindingEdge.Right:
                    return SwapHorizontal();
                case BindingEdge.Top:
                case BindingEdge.Bottom:
                    return SwapVertical();
                default:
                    return this;
            }
        }

        /// <summary>
        /// Same axis choice as the BindingEdge overload, keyed on the leaf edge instead.
        /// </summary>
        public Alignment SwapOver(LeafEdge leafingEdge)
        {
            switch (leafingEdge)
            {
                case LeafEdge.Left:
                case LeafEdge.Right:
                    return SwapHorizontal();
                case LeafEdge.Top:
                case LeafEdge.Bottom:
                    return SwapVertical();
                default:
                    return this;
            }
        }

        /// <summary>
        /// Left and Right swap while Vertical is kept; Center returns this, so callers may get the
        /// same instance back.
        /// </summary>
        public Alignment SwapHorizontal()
        {
            switch (Horizontal)
            {
                case HorizontalAlignment.Left: return new Alignment(HorizontalAlignment.Right, Vertical);
                case HorizontalAlignment.Right: return new Alignment(HorizontalAlignment.Left, Vertical);
                default: break;
            }
            return this;
        }

        /// <summary>
        /// Top and Bottom swap while Horizontal is kept; Center returns this.
        /// </summary>
        public Alignment SwapVertical()
        {
            switch (Vertical)
            {
                case VerticalAlignment.Top: return new Alignment(Horizontal, VerticalAlignment.Bottom);
                case VerticalAlignment.Bottom: return new Alignment(Horizontal, VerticalAlignment.Top);
                default: break;
            }
            return this;
        }
    }
}

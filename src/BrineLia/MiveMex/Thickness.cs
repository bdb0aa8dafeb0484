using System;

namespace BrineLia.MiveMex
{
    /// <summary>
    /// A value for each side of a cell: brushes, pens or widths. Disposing it disposes the sides that
    /// are disposable.
    /// </summary>
    public class Thickness<T> : IDisposable
    {
        public T Top { get; }
        public T Left { get; }
        public T Right { get; }
        public T Bottom { get; }

        public Thickness(T all) : this(all, all, all, all) { }

        public Thickness(T top, T left, T right, T bottom)
        {
            Top = top;
            Left = left;
            Right = right;
            Bottom = bottom;
        }

        public void Dispose()
        {
            foreach (var side in new[] { Top, Left, Right, Bottom })
                (side as IDisposable)?.Dispose();
        }
    }
}

/*
 * Gives a view a circular outline whose diameter is its shorter side, anchored top-left: a 200×120
 * view gets a 120-pixel circle at its left.
 */
using Android.Graphics;
using Android.Views;
using System;
using System.Linq;

namespace PriteMex.Helpers
{
    class CircularOutlineProvider : ViewOutlineProvider
    {
        public override void GetOutline(View view, Outline outline)
        {
            int diameter = Math.Min(view.Width, view.Height);
            Rect r = new Rect(0, 0, diameter, diameter);
            outline.SetOval(r);
        }
    }
}

// Stand-in for Android.Graphics, Android.Text, Android.Util and the animation namespaces (Mono.Android):
// purely visual members store their values and draw nothing.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Views;

namespace Android.Graphics
{
    /// <summary>
    /// Imitates Android graphics, text, logging and animation types by keeping their values in
    /// memory; the one link to the host is that ValueAnimator counts its endlessly repeating runs
    /// in Host.Animating, which the host's idle loop waits on.
    /// </summary>
    public struct Color
    {
        public byte A, R, G, B;
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
        public Color(byte r, byte g, byte b, byte a = 255) { A = a; R = r; G = g; B = b; }
        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b) { }
        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a) { }
        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;
        public static implicit operator int(Color c) => c.ToArgb();
        public static Color ParseColor(string s)
        {
            s = s.TrimStart('#');
            // Only hex is read: a colour name such as "red", which Android's ParseColor accepts,
            // throws FormatException here, and a missing '#' is not an error as it is on Android.
            var v = Convert.ToUInt32(s, 16);
            return new Color((int)(s.Length <= 6 ? 0xFF000000 | v : v));
        }
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color FromArgb(int a, int r, int g, int b) => Argb(a, r, g, b);
        public static Color FromArgb(int argb) => new Color(argb);
        public static int GetAlphaComponent(int c) => (c >> 24) & 0xff;
        public static Color Red => new Color(255, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Green => new Color(0, 128, 0);
        public static Color Transparent => new Color(0);
        public static Color YellowGreen => new Color(154, 205, 50);
        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        public TypefaceStyle Style { get; }
        Typeface(TypefaceStyle style) { Style = style; }
        public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface(TypefaceStyle.Bold);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);
        /// <summary>
        /// The asset path is ignored and the normal default face is returned, where Android loads
        /// the font file and throws if it is missing.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => Default;
    }

    public class Paint : Java.Lang.Object { public Color Color { get; set; } public float StrokeWidth { get; set; } public bool AntiAlias { get; set; } }
    public enum PaintFlags { StrikeThruText = 16, UnderlineText = 8 }
    public class Canvas : Java.Lang.Object { }
    public class Bitmap : Java.Lang.Object { }
    public class Rect : Java.Lang.Object { public int Left, Top, Right, Bottom; public Rect() { } public Rect(int l, int t, int r, int b) { Left = l; Top = t; Right = r; Bottom = b; } }
    public class ColorFilter : Java.Lang.Object { }
    public class ColorMatrixColorFilter : ColorFilter { public ColorMatrixColorFilter() { } public ColorMatrixColorFilter(ColorMatrix matrix) { } }
    public class ColorMatrix : Java.Lang.Object { public float Saturation { get; private set; } = 1; public void SetSaturation(float sat) => Saturation = sat; }
    public class PorterDuffColorFilter : ColorFilter { public PorterDuffColorFilter(Color c, PorterDuff.Mode m) { } }
    public class PorterDuff { public enum Mode { SrcIn, SrcAtop, Multiply } }

    public class Outline : Java.Lang.Object
    {
        public void SetOval(int left, int top, int right, int bottom) { }
        public void SetOval(Rect rect) { }
        public void SetRoundRect(int left, int top, int right, int bottom, float radius) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public int Alpha { get; set; } = 255;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetTint(int color) { }
        public Drawable Mutate() => this;
    }
    public class ColorDrawable : Drawable { public Color Color { get; set; } public ColorDrawable() { } public ColorDrawable(Color color) { Color = color; } }
}

namespace Android.Util
{
    public interface IAttributeSet { }
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density = 1;
        public int WidthPixels = 1080;
        public int HeightPixels = 1920;
        public float ScaledDensity = 1;
    }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
    /// <summary>
    /// Every unit is multiplied by Density, so Px is scaled and Sp ignores ScaledDensity, unlike
    /// Android, which returns Px unchanged and scales Sp by ScaledDensity.
    /// </summary>
    public static class TypedValue { public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value * metrics.Density; }
    /// The log goes to standard error.
    public static class Log
    {
        public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);
        public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);
        public static int Info(string tag, string msg) => WriteLine(LogPriority.Info, tag, msg);
        /// <summary>
        /// Returns 0 instead of the number of bytes written, as Android's Log does.
        /// </summary>
        public static int WriteLine(LogPriority priority, string tag, string msg) { System.Console.Error.WriteLine(priority + "/" + tag + ": " + msg); return 0; }
    }
    public enum LogPriority { Debug = 3, Info = 4, Error = 6 }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagDecimal = 8192, TextVariationPassword = 128, ClassPhone = 3, TextVariationEmailAddress = 32, NumberFlagSigned = 4096, Null = 0 }
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
    public enum SpanTypes { ExclusiveExclusive = 33, InclusiveInclusive = 18 }
    public interface INoCopySpan { }
    public interface IInputFilter { }
    public interface ISpanned : Java.Lang.ICharSequence { }
    public interface IEditable : Java.Lang.ICharSequence { void Clear(); IEditable Replace(int st, int en, Java.Lang.ICharSequence text); int Length(); }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class Editable : Java.Lang.Object, IEditable
    {
        string value;
        public Editable(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public void Clear() => value = "";
        public IEditable Replace(int st, int en, Java.Lang.ICharSequence text) { value = value.Substring(0, st) + text + value.Substring(en); return this; }
        public override string ToString() => value;
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    /// Html.FromHtml keeps the text and drops the tags, as a TextView would show it.
    public static class Html
    {
        /// <summary>
        /// Only &amp;nbsp; and &amp;amp; are decoded; other entities such as &amp;lt; stay as
        /// written, while Android decodes them.
        /// </summary>
        public static ISpanned FromHtml(string source) => new Spanned(Regex.Replace(Regex.Replace(source ?? "", "<br\\s*/?>", "\n"), "<[^>]+>", "").Replace("&nbsp;", " ").Replace("&amp;", "&"));
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
        class Spanned : Java.Lang.String, ISpanned { public Spanned(string s) : base(s) { } }
    }

}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public interface ITransformationMethod { }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public void SetAnimationListener(IAnimationListener l) => listener = l;
        IAnimationListener listener;
        internal void Fire()
        {
            listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs());
            listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs());
        }
        public interface IAnimationListener { void OnAnimationStart(Animation a); void OnAnimationEnd(Animation a); void OnAnimationRepeat(Animation a); }
        public class AnimationEndEventArgs : EventArgs { }
        public class AnimationStartEventArgs : EventArgs { }
    }
    public class AlphaAnimation : Animation { public AlphaAnimation(float from, float to) { } }
}

namespace Android.Animation
{
    public class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener { void OnAnimationStart(Animator a); void OnAnimationEnd(Animator a); void OnAnimationCancel(Animator a); void OnAnimationRepeat(Animator a); }
        public virtual void Start() { }
        public virtual void Cancel() { }
        public virtual Animator SetDuration(long ms) => this;
    }
    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;
        public int RepeatCount { get; set; }
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Nothing animates and no listener is ever called; the only effect is counting one running
        /// infinite animator in Host.Animating per start.
        /// </summary>
        public override void Start() { if (!IsRunning && RepeatCount == Infinite) System.Threading.Interlocked.Increment(ref Android.App.Host.Animating); IsRunning = true; }
        public override void Cancel() { if (IsRunning && RepeatCount == Infinite) System.Threading.Interlocked.Decrement(ref Android.App.Host.Animating); IsRunning = false; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; }
        public void SetEvaluator(ITypeEvaluator evaluator) { }
        public void SetInterpolator(Java.Lang.Object i) { }
    }
    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }
    public interface ITypeEvaluator { }
    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator { }
    public class ObjectAnimator : ValueAnimator
    {
        public static ObjectAnimator OfInt(Java.Lang.Object target, string property, params int[] values) => new ObjectAnimator();
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string property, params float[] values) => new ObjectAnimator();
        public override Animator SetDuration(long ms) => this;
    }
    public class AnimatorSet : Animator { public void PlayTogether(params Animator[] items) { } public void PlaySequentially(params Animator[] items) { } }
}

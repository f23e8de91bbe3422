// Stand-in of the Android platform: android.widget.TextView. It keeps its text, hint, error and the looks the
// code reads back; a change of text is told to the text listeners, as on a device. How the text is drawn
// (colours, lines, drawables, spacing) only changes what is shown.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget {

	[Register ("android/widget/TextView", DoNotGenerateAcw=true)]
	public class TextView : View {

		Java.Lang.ICharSequence text;
		TextPaint paint;

		public TextView (Context context)
			: this (context, null, 0)
		{
		}

		public TextView (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		// From a layout: the text, hint and keyboard action key it gives.
		public TextView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			var a = attrs as LayoutInflater.AttributeSet;
			if (a == null)
				return;
			Text = a.GetText ("text") ?? "";
			Hint = a.GetText ("hint");
			ImeAction action;
			string ime = a.GetText ("imeOptions");
			// A combined value such as actionSearch|flagNoExtractUi fails to parse here and leaves
			// the default, where Android applies both the action and the flags.
			if (ime != null && ime.StartsWith ("action") && Enum.TryParse (ime.Substring (6), out action))
				ImeOptions = action;
		}

		// The keyboard's action key for this field (android:imeOptions).
		public virtual ImeAction ImeOptions { get; set; }

		protected TextView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public Java.Lang.ICharSequence TextFormatted {
			get { return text; }
			set { SetText (value, BufferType.Normal); }
		}

		public string Text {
			get { return text == null ? "" : text.ToString (); }
			set { SetText (value == null ? null : new Java.Lang.String (value), BufferType.Normal); }
		}

		public virtual void SetText (Java.Lang.ICharSequence text, BufferType type)
		{
			string old = Text;
			this.text = text;
			string now = Text;
			var changed = TextChanged;
			if (changed != null)
				changed (this, new TextChangedEventArgs (text, 0, old.Length, now.Length));
			// The handlers get null as the text here, where Android passes the view's editable
			// text.
			var after = AfterTextChanged;
			if (after != null)
				after (this, new AfterTextChangedEventArgs (null));
		}

		public void SetText (string text, BufferType type)
		{
			SetText (text == null ? null : new Java.Lang.String (text), type);
		}

		public void SetText (int resid)
		{
			Text = Resources.GetString (resid);
		}

		public void Append (string text)
		{
			Text += text;
		}

		// The lines of the text; a device also breaks them at the view's width.
		public virtual int LineCount {
			get { return Text.Length == 0 ? 0 : Text.Split ('\n').Length; }
		}

		public string Hint { get; set; }
		public string Error { get; private set; }

		public void SetError (string error, Drawable icon)
		{
			Error = error;
		}

		public virtual GravityFlags Gravity { get; set; }
		public virtual Typeface Typeface { get; set; }
		public virtual TextUtils.TruncateAt Ellipsize { get; set; }
		public IMovementMethod MovementMethod { get; set; }
		public virtual int CompoundDrawablePadding { get; set; }

		public virtual float TextSize { get; set; }

		public virtual void SetTextSize (ComplexUnitType unit, float size)
		{
			TextSize = TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);
		}

		public virtual TextPaint Paint {
			// This paint is not set from TextSize or Typeface, where Android's paint carries both.
			get { return paint ?? (paint = new TextPaint ()); }
		}

		public virtual void SetTypeface (Typeface tf, TypefaceStyle style)
		{
			// The style is ignored here; Android derives a typeface of that style from tf.
			Typeface = tf;
		}

		public virtual void SetTextAppearance (Context context, int resId)
		{
		}

		public virtual void SetTextAppearance (int resId)
		{
		}

		public virtual void SetTextColor (Color color)
		{
		}

		public virtual void SetTextColor (ColorStateList colors)
		{
		}

		public void SetHintTextColor (Color color)
		{
		}

		public virtual void SetCompoundDrawables (Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
		}

		public virtual void SetCompoundDrawablesWithIntrinsicBounds (Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
		}

		public virtual void SetCompoundDrawablesWithIntrinsicBounds (int left, int top, int right, int bottom)
		{
		}

		public virtual void SetIncludeFontPadding (bool includepad)
		{
		}

		public virtual void SetLineSpacing (float add, float mult)
		{
		}

		public virtual void SetLines (int lines)
		{
		}

		public virtual void SetMinLines (int minLines)
		{
		}

		public virtual void SetMaxLines (int maxLines)
		{
		}

		public virtual void SetSingleLine (bool singleLine)
		{
		}

		public virtual void SetTextIsSelectable (bool selectable)
		{
		}

		public virtual void SetWidth (int pixels)
		{
		}

		public virtual void SetMaxWidth (int maxPixels)
		{
		}

		public virtual void SetHeight (int pixels)
		{
		}

		// The keyboard's action key (Done, Search...) pressed in this view: the device's call.
		public virtual void OnEditorAction (ImeAction actionCode)
		{
			// Only the event is raised here; when no handler takes it, Android also moves focus
			// for Next or closes the keyboard for Done.
			var h = EditorAction;
			if (h != null)
				h (this, new EditorActionEventArgs (false, actionCode, null));
		}

		[Register ("android/widget/TextView$BufferType", DoNotGenerateAcw=true)]
		public sealed class BufferType : Java.Lang.Enum {

			BufferType ()
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
			}

			public static BufferType Normal { get; } = new BufferType ();
			public static BufferType Spannable { get; } = new BufferType ();
			public static BufferType Editable { get; } = new BufferType ();
		}

		public class EditorActionEventArgs : EventArgs {

			public EditorActionEventArgs (bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; private set; }
			public KeyEvent Event { get; private set; }
		}
	}
}

// Stand-in of the Android platform: android.view.ViewGroup, which keeps its children.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views {

	[Register ("android/view/ViewGroup", DoNotGenerateAcw=true)]
	public abstract class ViewGroup : View, IViewParent {

		readonly List<View> children = new List<View> ();

		public ViewGroup (Context context)
			: base (context)
		{
		}

		public ViewGroup (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			// android:animateLayoutChanges="true" gives the group a default LayoutTransition.
			if (attrs != null && attrs.GetAttributeValue (LayoutInflater.AttributeSet.AndroidNamespace, "animateLayoutChanges") == "true")
				LayoutTransition = new LayoutTransition ();
		}

		protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual int ChildCount {
			get { return children.Count; }
		}

		public virtual DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
		public virtual LayoutTransition LayoutTransition { get; set; }

		public virtual void AddView (View child)
		{
			AddView (child, -1);
		}

		public virtual void AddView (View child, int index)
		{
			AddView (child, index, child.LayoutParameters);
		}

		public virtual void AddView (View child, LayoutParams @params)
		{
			AddView (child, -1, @params);
		}

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			child.LayoutParameters = @params ?? GenerateDefaultLayoutParams ();
			// This stub appends a child whose index is past the end and does not check whether the
			// child already has a parent, where Android throws IndexOutOfBoundsException for the
			// index and IllegalStateException for the parent.
			if (index < 0 || index > children.Count)
				children.Add (child);
			else
				children.Insert (index, child);
			child.Parent = this;
			if (AttachedToWindow)
				child.DispatchAttachedToWindow (true);
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		// From a layout element: its layout_width and layout_height.
		public virtual LayoutParams GenerateLayoutParams (IAttributeSet attrs)
		{
			var a = (LayoutInflater.AttributeSet) attrs;
			// A missing layout_width or layout_height gives WrapContent in this stub, where
			// Android throws an exception asking for the attribute.
			return new LayoutParams (a.GetDimension ("layout_width", LayoutParams.WrapContent), a.GetDimension ("layout_height", LayoutParams.WrapContent));
		}

		public virtual void RemoveView (View view)
		{
			if (children.Remove (view)) {
				view.Parent = null;
				view.DispatchAttachedToWindow (false);
			}
		}

		public virtual void RemoveViewAt (int index)
		{
			RemoveView (GetChildAt (index));
		}

		public virtual void RemoveAllViews ()
		{
			while (children.Count > 0)
				RemoveViewAt (children.Count - 1);
		}

		public virtual View GetChildAt (int index)
		{
			return index >= 0 && index < children.Count ? children [index] : null;
		}

		public virtual int IndexOfChild (View child)
		{
			return children.IndexOf (child);
		}

		// The child goes last, so it is drawn over the others.
		public virtual void BringChildToFront (View child)
		{
			if (children.Remove (child))
				children.Add (child);
		}

		public override sealed void Layout (int l, int t, int r, int b)
		{
			base.Layout (l, t, r, b);
		}

		public virtual bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return false;
		}

		// Drawing only.
		public virtual void SetClipChildren (bool clipChildren)
		{
		}

		[Register ("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw=true)]
		public class LayoutParams : Java.Lang.Object {

			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams (LayoutParams source)
				: this (source.Width, source.Height)
			{
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		[Register ("android/view/ViewGroup$MarginLayoutParams", DoNotGenerateAcw=true)]
		public class MarginLayoutParams : LayoutParams {

			public MarginLayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public MarginLayoutParams (LayoutParams source)
				: base (source)
			{
				var margins = source as MarginLayoutParams;
				if (margins != null)
					SetMargins (margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			// The layout_margin attributes of a layout element.
			internal MarginLayoutParams (IAttributeSet attrs)
				: base (((LayoutInflater.AttributeSet) attrs).GetDimension ("layout_width", WrapContent), ((LayoutInflater.AttributeSet) attrs).GetDimension ("layout_height", WrapContent))
			{
				var a = (LayoutInflater.AttributeSet) attrs;
				int margin = a.GetDimension ("layout_margin", 0);
				SetMargins (a.GetDimension ("layout_marginLeft", margin), a.GetDimension ("layout_marginTop", margin),
						a.GetDimension ("layout_marginRight", margin), a.GetDimension ("layout_marginBottom", margin));
			}

			public virtual void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}

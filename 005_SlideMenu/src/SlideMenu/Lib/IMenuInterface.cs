// Metadata.xml XPath interface reference: path="/api/package[@name='com.slidingmenu.lib']/interface[@name='MenuInterface']"
using System;

using Android.Runtime;

namespace SlideMenu.Lib {

	[Register ("com/slidingmenu/lib/MenuInterface", "", "SlideMenu.Lib.IMenuInterfaceInvoker")]
	public partial interface IMenuInterface : IJavaObject {

		/// <summary>
		/// Each Register here pairs a Java method name and its JNI signature with a connector
		/// string. The connector names the static handler on IMenuInterfaceInvoker that supplies
		/// the delegate Java uses to reach a managed implementation. This signature is Canvas, int,
		/// CustomViewBehind, View, returning void.
		/// </summary>
		[Register ("drawFade", "(Landroid/graphics/Canvas;ILcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)V", "GetDrawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		void DrawFade (Android.Graphics.Canvas p0, int p1, global::SlideMenu.Lib.CustomViewBehind p2, Android.Views.View p3);

		/// <summary>
		/// Signature is View, Canvas and a Java float (F), returning void.
		/// </summary>
		[Register ("drawSelector", "(Landroid/view/View;Landroid/graphics/Canvas;F)V", "GetDrawSelector_Landroid_view_View_Landroid_graphics_Canvas_FHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		void DrawSelector (Android.Views.View p0, Android.Graphics.Canvas p1, float p2);

		[Register ("drawShadow", "(Landroid/graphics/Canvas;Landroid/graphics/drawable/Drawable;I)V", "GetDrawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		void DrawShadow (Android.Graphics.Canvas p0, Android.Graphics.Drawables.Drawable p1, int p2);

		[Register ("getAbsLeftBound", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I", "GetGetAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		int GetAbsLeftBound (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1);

		[Register ("getAbsRightBound", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I", "GetGetAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		int GetAbsRightBound (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1);

		[Register ("getMenuLeft", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I", "GetGetMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		int GetMenuLeft (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1);

		/// <summary>
		/// Z maps to C# bool; the three touch predicates share the parameter shape View, int, int.
		/// </summary>
		[Register ("marginTouchAllowed", "(Landroid/view/View;II)Z", "GetMarginTouchAllowed_Landroid_view_View_IIHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		bool MarginTouchAllowed (Android.Views.View p0, int p1, int p2);

		[Register ("menuClosedSlideAllowed", "(I)Z", "GetMenuClosedSlideAllowed_IHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		bool MenuClosedSlideAllowed (int p0);

		[Register ("menuOpenSlideAllowed", "(I)Z", "GetMenuOpenSlideAllowed_IHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		bool MenuOpenSlideAllowed (int p0);

		[Register ("menuOpenTouchAllowed", "(Landroid/view/View;II)Z", "GetMenuOpenTouchAllowed_Landroid_view_View_IIHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		bool MenuOpenTouchAllowed (Android.Views.View p0, int p1, int p2);

		[Register ("menuTouchInQuickReturn", "(Landroid/view/View;II)Z", "GetMenuTouchInQuickReturn_Landroid_view_View_IIHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		bool MenuTouchInQuickReturn (Android.Views.View p0, int p1, int p2);

		/// <summary>
		/// Takes int, int, CustomViewBehind and float, returning void. The C# parameter order must
		/// match the JNI signature exactly, or a method lookup by name and signature fails.
		/// </summary>
		[Register ("scrollBehindTo", "(IILcom/slidingmenu/lib/CustomViewBehind;F)V", "GetScrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_FHandler:SlideMenu.Lib.IMenuInterfaceInvoker, SlideMenu")]
		void ScrollBehindTo (int p0, int p1, global::SlideMenu.Lib.CustomViewBehind p2, float p3);
	}
}

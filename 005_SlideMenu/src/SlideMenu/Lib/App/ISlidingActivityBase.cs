// Metadata.xml XPath interface reference: path="/api/package[@name='com.slidingmenu.lib.app']/interface[@name='SlidingActivityBase']"
using System;

using Android.Runtime;

namespace SlideMenu.Lib.App {

	[Register ("com/slidingmenu/lib/app/SlidingActivityBase", "", "SlideMenu.Lib.App.ISlidingActivityBaseInvoker")]
	public partial interface ISlidingActivityBase : IJavaObject {

		/// <summary>
		/// Each member's Register attribute gives the Java method name, its JNI signature and a
		/// handler on ISlidingActivityBaseInvoker in the SlideMenu assembly that connects it; this
		/// one maps to getSlidingMenu.
		/// </summary>
		SlideMenu.Lib.SlidingMenu SlidingMenu {
			[Register ("getSlidingMenu", "()Lcom/slidingmenu/lib/SlidingMenu;", "GetGetSlidingMenuHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")] get;
		}

		/// <summary>
		/// Three overloads share the Java name setBehindContentView and differ only by JNI
		/// signature: a View, a View with ViewGroup.LayoutParams, or an int.
		/// </summary>
		[Register ("setBehindContentView", "(Landroid/view/View;)V", "GetSetBehindContentView_Landroid_view_View_Handler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void SetBehindContentView (Android.Views.View p0);

		[Register ("setBehindContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V", "GetSetBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_Handler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void SetBehindContentView (Android.Views.View p0, Android.Views.ViewGroup.LayoutParams p1);

		[Register ("setBehindContentView", "(I)V", "GetSetBehindContentView_IHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void SetBehindContentView (int p0);

		/// <summary>
		/// The (Z)V signature means one Java boolean argument and no return value.
		/// </summary>
		[Register ("setSlidingActionBarEnabled", "(Z)V", "GetSetSlidingActionBarEnabled_ZHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void SetSlidingActionBarEnabled (bool p0);

		/// <summary>
		/// showContent, showMenu, showSecondaryMenu and toggle take no arguments and return
		/// nothing, as their ()V signatures show.
		/// </summary>
		[Register ("showContent", "()V", "GetShowContentHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void ShowContent ();

		[Register ("showMenu", "()V", "GetShowMenuHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void ShowMenu ();

		[Register ("showSecondaryMenu", "()V", "GetShowSecondaryMenuHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void ShowSecondaryMenu ();

		[Register ("toggle", "()V", "GetToggleHandler:SlideMenu.Lib.App.ISlidingActivityBaseInvoker, SlideMenu")]
		void Toggle ();
	}
}

#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	public partial class Resource {
		
		
		public partial class Styleable {
			
			public static int[] ActionBar;
			
			public const int ActionBar_background = 10;
			
			public const int ActionBar_backgroundSplit = 12;
			
			public const int ActionBar_backgroundStacked = 11;
			
			public const int ActionBar_customNavigationLayout = 13;
			
			public const int ActionBar_displayOptions = 3;
			
			public const int ActionBar_divider = 9;
			
			public const int ActionBar_height = 1;
			
			public const int ActionBar_homeLayout = 14;
			
			public const int ActionBar_icon = 7;
			
			public const int ActionBar_indeterminateProgressStyle = 16;
			
			public const int ActionBar_itemPadding = 18;
			
			public const int ActionBar_logo = 8;
			
			public const int ActionBar_navigationMode = 2;
			
			public const int ActionBar_progressBarPadding = 17;
			
			public const int ActionBar_progressBarStyle = 15;
			
			public const int ActionBar_subtitle = 4;
			
			public const int ActionBar_subtitleTextStyle = 6;
			
			public const int ActionBar_title = 0;
			
			public const int ActionBar_titleTextStyle = 5;
			
			public static int[] ActionBarLayout;
			
			public const int ActionBarLayout_android_layout_gravity = 0;
			
			public static int[] ActionBarWindow;
			
			public const int ActionBarWindow_windowActionBar = 0;
			
			public const int ActionBarWindow_windowActionBarOverlay = 1;
			
			public const int ActionBarWindow_windowSplitActionBar = 2;
			
			public static int[] ActionMenuItemView;
			
			public const int ActionMenuItemView_android_minWidth = 0;
			
			public static int[] ActionMenuView;
			
			public static int[] ActionMode;
			
			public const int ActionMode_background = 3;
			
			public const int ActionMode_backgroundSplit = 4;
			
			public const int ActionMode_height = 0;
			
			public const int ActionMode_subtitleTextStyle = 2;
			
			public const int ActionMode_titleTextStyle = 1;
			
			public static int[] ActivityChooserView;
			
			public const int ActivityChooserView_expandActivityOverflowButtonDrawable = 1;
			
			public const int ActivityChooserView_initialActivityCount = 0;
			
			public static int[] AdsAttrs;
			
			public const int AdsAttrs_adSize = 0;
			
			public const int AdsAttrs_adSizes = 1;
			
			public const int AdsAttrs_adUnitId = 2;
			
			public static int[] AsyncImageView;
			
			public const int AsyncImageView_crossFadeImage = 3;
			
			public const int AsyncImageView_fadeImageInOnLoad = 2;
			
			public const int AsyncImageView_forceSquare = 1;
			
			public const int AsyncImageView_isFixedSize = 0;
			
			public const int AsyncImageView_overlayResource = 4;
			
			public static int[] CompatTextView;
			
			public const int CompatTextView_textAllCaps = 0;
			
			public static int[] LinearLayoutICS;
			
			public const int LinearLayoutICS_divider = 0;
			
			public const int LinearLayoutICS_dividerPadding = 2;
			
			public const int LinearLayoutICS_showDividers = 1;
			
			public static int[] ListItemView;
			
			public const int ListItemView_isHeader = 0;
			
			public static int[] ListSectionHeaderView;
			
			public const int ListSectionHeaderView_titleText = 0;
			
			public static int[] MapAttrs;
			
			public const int MapAttrs_cameraBearing = 1;
			
			public const int MapAttrs_cameraTargetLat = 2;
			
			public const int MapAttrs_cameraTargetLng = 3;
			
			public const int MapAttrs_cameraTilt = 4;
			
			public const int MapAttrs_cameraZoom = 5;
			
			public const int MapAttrs_mapType = 0;
			
			public const int MapAttrs_uiCompass = 6;
			
			public const int MapAttrs_uiRotateGestures = 7;
			
			public const int MapAttrs_uiScrollGestures = 8;
			
			public const int MapAttrs_uiTiltGestures = 9;
			
			public const int MapAttrs_uiZoomControls = 10;
			
			public const int MapAttrs_uiZoomGestures = 11;
			
			public const int MapAttrs_useViewLifecycle = 12;
			
			public const int MapAttrs_zOrderOnTop = 13;
			
			public static int[] MediaRouteButton;
			
			public const int MediaRouteButton_android_minHeight = 1;
			
			public const int MediaRouteButton_android_minWidth = 0;
			
			public const int MediaRouteButton_externalRouteEnabledDrawable = 2;
			
			public static int[] MenuGroup;
			
			public const int MenuGroup_android_checkableBehavior = 5;
			
			public const int MenuGroup_android_enabled = 0;
			
			public const int MenuGroup_android_id = 1;
			
			public const int MenuGroup_android_menuCategory = 3;
			
			public const int MenuGroup_android_orderInCategory = 4;
			
			public const int MenuGroup_android_visible = 2;
			
			public static int[] MenuItem;
			
			public const int MenuItem_actionLayout = 14;
			
			public const int MenuItem_actionProviderClass = 16;
			
			public const int MenuItem_actionViewClass = 15;
			
			public const int MenuItem_android_alphabeticShortcut = 9;
			
			public const int MenuItem_android_checkable = 11;
			
			public const int MenuItem_android_checked = 3;
			
			public const int MenuItem_android_enabled = 1;
			
			public const int MenuItem_android_icon = 0;
			
			public const int MenuItem_android_id = 2;
			
			public const int MenuItem_android_menuCategory = 5;
			
			public const int MenuItem_android_numericShortcut = 10;
			
			public const int MenuItem_android_onClick = 12;
			
			public const int MenuItem_android_orderInCategory = 6;
			
			public const int MenuItem_android_title = 7;
			
			public const int MenuItem_android_titleCondensed = 8;
			
			public const int MenuItem_android_visible = 4;
			
			public const int MenuItem_showAsAction = 13;
			
			public static int[] MenuView;
			
			public const int MenuView_android_headerBackground = 4;
			
			public const int MenuView_android_horizontalDivider = 2;
			
			public const int MenuView_android_itemBackground = 5;
			
			public const int MenuView_android_itemIconDisabledAlpha = 6;
			
			public const int MenuView_android_itemTextAppearance = 1;
			
			public const int MenuView_android_preserveIconSpacing = 7;
			
			public const int MenuView_android_verticalDivider = 3;
			
			public const int MenuView_android_windowAnimationStyle = 0;
			
			public static int[] PlayerSlider;
			
			public const int PlayerSlider_handleHeight = 1;
			
			public const int PlayerSlider_supportsHeavyAnimation = 0;
			
			public static int[] PresetControl;
			
			public const int PresetControl_inlineLabels = 0;
			
			public static int[] RoundedCornersAsyncImageView;
			
			public const int RoundedCornersAsyncImageView_borderColor = 3;
			
			public const int RoundedCornersAsyncImageView_borderWidth = 0;
			
			public const int RoundedCornersAsyncImageView_cornerRadius = 2;
			
			public const int RoundedCornersAsyncImageView_imageMargin = 1;
			
			public static int[] SearchView;
			
			public const int SearchView_android_imeOptions = 2;
			
			public const int SearchView_android_inputType = 1;
			
			public const int SearchView_android_maxWidth = 0;
			
			public const int SearchView_iconifiedByDefault = 3;
			
			public const int SearchView_queryHint = 4;
			
			public static int[] SlidingMenu;
			
			public const int SlidingMenu_behindOffset = 3;
			
			public const int SlidingMenu_behindScrollScale = 5;
			
			public const int SlidingMenu_behindWidth = 4;
			
			public const int SlidingMenu_fadeDegree = 11;
			
			public const int SlidingMenu_fadeEnabled = 10;
			
			public const int SlidingMenu_mode = 0;
			
			public const int SlidingMenu_selectorDrawable = 13;
			
			public const int SlidingMenu_selectorEnabled = 12;
			
			public const int SlidingMenu_shadowDrawable = 8;
			
			public const int SlidingMenu_shadowWidth = 9;
			
			public const int SlidingMenu_touchModeAbove = 6;
			
			public const int SlidingMenu_touchModeBehind = 7;
			
			public const int SlidingMenu_viewAbove = 1;
			
			public const int SlidingMenu_viewBehind = 2;
			
			public static int[] Spinner;
			
			public const int Spinner_android_dropDownHorizontalOffset = 4;
			
			public const int Spinner_android_dropDownSelector = 1;
			
			public const int Spinner_android_dropDownVerticalOffset = 5;
			
			public const int Spinner_android_dropDownWidth = 3;
			
			public const int Spinner_android_gravity = 0;
			
			public const int Spinner_android_popupBackground = 2;
			
			public const int Spinner_disableChildrenWhenDisabled = 9;
			
			public const int Spinner_popupPromptView = 8;
			
			public const int Spinner_prompt = 6;
			
			public const int Spinner_spinnerMode = 7;
			
			public static int[] Theme;
			
			public const int Theme_actionDropDownStyle = 0;
			
			public const int Theme_dropdownListPreferredItemHeight = 1;
			
			public const int Theme_listChoiceBackgroundIndicator = 5;
			
			public const int Theme_panelMenuListTheme = 4;
			
			public const int Theme_panelMenuListWidth = 3;
			
			public const int Theme_popupMenuStyle = 2;
			
			public static int[] View;
			
			public const int View_android_focusable = 0;
			
			public const int View_paddingEnd = 2;
			
			public const int View_paddingStart = 1;
			
			public static int[] com_facebook_friend_picker_fragment;
			
			public const int com_facebook_friend_picker_fragment_multi_select = 0;
			
			public static int[] com_facebook_like_view;
			
			public const int com_facebook_like_view_auxiliary_view_position = 3;
			
			public const int com_facebook_like_view_foreground_color = 0;
			
			public const int com_facebook_like_view_horizontal_alignment = 4;
			
			public const int com_facebook_like_view_object_id = 1;
			
			public const int com_facebook_like_view_style = 2;
			
			public static int[] com_facebook_login_view;
			
			public const int com_facebook_login_view_confirm_logout = 0;
			
			public const int com_facebook_login_view_fetch_user_info = 1;
			
			public const int com_facebook_login_view_login_text = 2;
			
			public const int com_facebook_login_view_logout_text = 3;
			
			public static int[] com_facebook_picker_fragment;
			
			public const int com_facebook_picker_fragment_done_button_background = 6;
			
			public const int com_facebook_picker_fragment_done_button_text = 4;
			
			public const int com_facebook_picker_fragment_extra_fields = 1;
			
			public const int com_facebook_picker_fragment_show_pictures = 0;
			
			public const int com_facebook_picker_fragment_show_title_bar = 2;
			
			public const int com_facebook_picker_fragment_title_bar_background = 5;
			
			public const int com_facebook_picker_fragment_title_text = 3;
			
			public static int[] com_facebook_place_picker_fragment;
			
			public const int com_facebook_place_picker_fragment_radius_in_meters = 0;
			
			public const int com_facebook_place_picker_fragment_results_limit = 1;
			
			public const int com_facebook_place_picker_fragment_search_text = 2;
			
			public const int com_facebook_place_picker_fragment_show_search_box = 3;
			
			public static int[] com_facebook_profile_picture_view;
			
			public const int com_facebook_profile_picture_view_is_cropped = 1;
			
			public const int com_facebook_profile_picture_view_preset_size = 0;
			
			static Styleable() {
				ActionBar = new int[] {
						2130772006, 2130772007, 2130772008, 2130772009, 2130772010, 2130772011, 2130772012,
						2130772013, 2130772014, 2130772015, 2130772016, 2130772017, 2130772018, 2130772019,
						2130772020, 2130772021, 2130772022, 2130772023, 2130772024};
				ActionBarLayout = new int[] {
						16842931};
				ActionBarWindow = new int[] {
						2130771973, 2130771974, 2130771975};
				ActionMenuItemView = new int[] {
						16843071};
				ActionMode = new int[] {
						2130772007, 2130772011, 2130772012, 2130772016, 2130772018};
				ActivityChooserView = new int[] {
						2130772075, 2130772076};
				AdsAttrs = new int[] {
						2130772079, 2130772080, 2130772081};
				AsyncImageView = new int[] {
						2130772133, 2130772134, 2130772135, 2130772136, 2130772137};
				CompatTextView = new int[] {
						2130772078};
				LinearLayoutICS = new int[] {
						2130772015, 2130772054, 2130772055};
				ListItemView = new int[] {
						2130772142};
				ListSectionHeaderView = new int[] {
						2130772146};
				MapAttrs = new int[] {
						2130772082, 2130772083, 2130772084, 2130772085, 2130772086, 2130772087, 2130772088,
						2130772089, 2130772090, 2130772091, 2130772092, 2130772093, 2130772094, 2130772095};
				MediaRouteButton = new int[] {
						16843071, 16843072, 2130771968};
				MenuGroup = new int[] {
						16842766, 16842960, 16843156, 16843230, 16843231, 16843232};
				MenuItem = new int[] {
						16842754, 16842766, 16842960, 16843014, 16843156, 16843230, 16843231,
						16843233, 16843234, 16843235, 16843236, 16843237, 16843375, 2130772046,
						2130772047, 2130772048, 2130772049};
				MenuView = new int[] {
						16842926, 16843052, 16843053, 16843054, 16843055, 16843056, 16843057,
						18219084};
				PlayerSlider = new int[] {
						2130772143, 2130772144};
				PresetControl = new int[] {
						2130772145};
				RoundedCornersAsyncImageView = new int[] {
						2130772138, 2130772139, 2130772140, 2130772141};
				SearchView = new int[] {
						16843039, 16843296, 16843364, 2130772059, 2130772060};
				SlidingMenu = new int[] {
						2130772096, 2130772097, 2130772098, 2130772099, 2130772100, 2130772101, 2130772102,
						2130772103, 2130772104, 2130772105, 2130772106, 2130772107, 2130772108, 2130772109};
				Spinner = new int[] {
						16842927, 16843125, 16843126, 16843362, 16843436, 16843437, 2130772050,
						2130772051, 2130772052, 2130772053};
				Theme = new int[] {
						2130772040, 2130772041, 2130772042, 2130772043, 2130772044, 2130772045};
				View = new int[] {
						16842970, 2130772025, 2130772026};
				com_facebook_friend_picker_fragment = new int[] {
						2130772117};
				com_facebook_like_view = new int[] {
						2130772128, 2130772129, 2130772130, 2130772131, 2130772132};
				com_facebook_login_view = new int[] {
						2130772122, 2130772123, 2130772124, 2130772125};
				com_facebook_picker_fragment = new int[] {
						2130772110, 2130772111, 2130772112, 2130772113, 2130772114, 2130772115, 2130772116};
				com_facebook_place_picker_fragment = new int[] {
						2130772118, 2130772119, 2130772120, 2130772121};
				com_facebook_profile_picture_view = new int[] {
						2130772126, 2130772127};
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Styleable() {
			}
			
			public const int ListItemView_header_view = 0;
			
			public const int ListItemView_isHeaderView = 0;
			
			public const int RoundedCornersAsyncImageView_border_color = 3;
			
			public const int RoundedCornersAsyncImageView_border_width = 0;
			
			public const int RoundedCornersAsyncImageView_corner_radius = 2;
			
			public const int RoundedCornersAsyncImageView_image_margin = 1;
		}
	}
}
#pragma warning restore 1591

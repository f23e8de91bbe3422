#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	/// <summary>Aapt-generated resource IDs.</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public partial class Animation {
			
			// aapt resource value: 0x7f040000
			public const int abc_fade_in = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_fade_out = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int abc_slide_in_bottom = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int abc_slide_in_top = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int abc_slide_out_bottom = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int abc_slide_out_top = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int activity_slide_down = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int activity_slide_up = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int grow_no_fade = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int noop = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int rotate_center_infinite = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int rotate_flip = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int rotate_flip_opposite = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int shrink_no_fade = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int slide_in_bottom = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int slide_in_down = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int slide_in_left = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int slide_in_right = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int slide_in_right_no_fade = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int slide_in_up = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int slide_out_bottom = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int slide_out_down = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int slide_out_left = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int slide_out_right = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int slide_out_up = 2130968600;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
			
			public const int Down_from_active = 2130968601;
			
			public const int Up_from_middle = 2130968602;
			
			public const int badge_update_loading = 2130968603;
			
			public const int clockwise_rotation_2s = 2130968604;
			
			public const int enter_from_left = 2130968605;
			
			public const int enter_from_right = 2130968606;
			
			public const int exit_to_left = 2130968607;
			
			public const int exit_to_right = 2130968608;
			
			public const int hold = 2130968609;
			
			public const int navigation_hide = 2130968610;
			
			public const int navigation_show = 2130968611;
			
			public const int rotate_sync = 2130968612;
		}
		
		public partial class Array {
			
			// aapt resource value: 0x7f0e0000
			public const int keyboard_de = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int keyboard_de_digits = 2131623937;
			
			// aapt resource value: 0x7f0e0003
			public const int keyboard_de_digits_alt = 2131623939;
			
			// aapt resource value: 0x7f0e0002
			public const int keyboard_de_shift = 2131623938;
			
			// aapt resource value: 0x7f0e0004
			public const int keyboard_en = 2131623940;
			
			// aapt resource value: 0x7f0e0005
			public const int keyboard_en_digits = 2131623941;
			
			// aapt resource value: 0x7f0e0007
			public const int keyboard_en_digits_alt = 2131623943;
			
			// aapt resource value: 0x7f0e0006
			public const int keyboard_en_shift = 2131623942;
			
			// aapt resource value: 0x7f0e0008
			public const int keyboard_ru = 2131623944;
			
			// aapt resource value: 0x7f0e0009
			public const int keyboard_ru_digits = 2131623945;
			
			// aapt resource value: 0x7f0e000b
			public const int keyboard_ru_digits_alt = 2131623947;
			
			// aapt resource value: 0x7f0e000a
			public const int keyboard_ru_shift = 2131623946;
			
			// aapt resource value: 0x7f0e000c
			public const int storage_location_array = 2131623948;
			
			static Array() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		public partial class Attribute {
			
			// aapt resource value: 0x7f010010
			public const int actionBarDivider = 2130771984;
			
			// aapt resource value: 0x7f010011
			public const int actionBarItemBackground = 2130771985;
			
			// aapt resource value: 0x7f01000f
			public const int actionBarSize = 2130771983;
			
			// aapt resource value: 0x7f01000d
			public const int actionBarSplitStyle = 2130771981;
			
			// aapt resource value: 0x7f01000c
			public const int actionBarStyle = 2130771980;
			
			// aapt resource value: 0x7f010009
			public const int actionBarTabBarStyle = 2130771977;
			
			// aapt resource value: 0x7f010008
			public const int actionBarTabStyle = 2130771976;
			
			// aapt resource value: 0x7f01000a
			public const int actionBarTabTextStyle = 2130771978;
			
			// aapt resource value: 0x7f01000e
			public const int actionBarWidgetTheme = 2130771982;
			
			// aapt resource value: 0x7f010017
			public const int actionButtonStyle = 2130771991;
			
			// aapt resource value: 0x7f010048
			public const int actionDropDownStyle = 2130772040;
			
			// aapt resource value: 0x7f01004f
			public const int actionLayout = 2130772047;
			
			// aapt resource value: 0x7f010012
			public const int actionMenuTextAppearance = 2130771986;
			
			// aapt resource value: 0x7f010013
			public const int actionMenuTextColor = 2130771987;
			
			// aapt resource value: 0x7f01003d
			public const int actionModeBackground = 2130772029;
			
			// aapt resource value: 0x7f01003c
			public const int actionModeCloseButtonStyle = 2130772028;
			
			// aapt resource value: 0x7f01003f
			public const int actionModeCloseDrawable = 2130772031;
			
			// aapt resource value: 0x7f010041
			public const int actionModeCopyDrawable = 2130772033;
			
			// aapt resource value: 0x7f010040
			public const int actionModeCutDrawable = 2130772032;
			
			// aapt resource value: 0x7f010045
			public const int actionModeFindDrawable = 2130772037;
			
			// aapt resource value: 0x7f010042
			public const int actionModePasteDrawable = 2130772034;
			
			// aapt resource value: 0x7f010047
			public const int actionModePopupWindowStyle = 2130772039;
			
			// aapt resource value: 0x7f010043
			public const int actionModeSelectAllDrawable = 2130772035;
			
			// aapt resource value: 0x7f010044
			public const int actionModeShareDrawable = 2130772036;
			
			// aapt resource value: 0x7f01003e
			public const int actionModeSplitBackground = 2130772030;
			
			// aapt resource value: 0x7f01003b
			public const int actionModeStyle = 2130772027;
			
			// aapt resource value: 0x7f010046
			public const int actionModeWebSearchDrawable = 2130772038;
			
			// aapt resource value: 0x7f01000b
			public const int actionOverflowButtonStyle = 2130771979;
			
			// aapt resource value: 0x7f010051
			public const int actionProviderClass = 2130772049;
			
			// aapt resource value: 0x7f010050
			public const int actionViewClass = 2130772048;
			
			// aapt resource value: 0x7f01006d
			public const int activityChooserViewStyle = 2130772077;
			
			// aapt resource value: 0x7f01006f
			public const int adSize = 2130772079;
			
			// aapt resource value: 0x7f010070
			public const int adSizes = 2130772080;
			
			// aapt resource value: 0x7f010071
			public const int adUnitId = 2130772081;
			
			// aapt resource value: 0x7f0100a3
			public const int auxiliary_view_position = 2130772131;
			
			// aapt resource value: 0x7f010030
			public const int background = 2130772016;
			
			// aapt resource value: 0x7f010032
			public const int backgroundSplit = 2130772018;
			
			// aapt resource value: 0x7f010031
			public const int backgroundStacked = 2130772017;
			
			// aapt resource value: 0x7f010083
			public const int behindOffset = 2130772099;
			
			// aapt resource value: 0x7f010085
			public const int behindScrollScale = 2130772101;
			
			// aapt resource value: 0x7f010084
			public const int behindWidth = 2130772100;
			
			// aapt resource value: 0x7f0100ad
			public const int borderColor = 2130772141;
			
			// aapt resource value: 0x7f0100aa
			public const int borderWidth = 2130772138;
			
			// aapt resource value: 0x7f010019
			public const int buttonBarButtonStyle = 2130771993;
			
			// aapt resource value: 0x7f010018
			public const int buttonBarStyle = 2130771992;
			
			// aapt resource value: 0x7f010073
			public const int cameraBearing = 2130772083;
			
			// aapt resource value: 0x7f010074
			public const int cameraTargetLat = 2130772084;
			
			// aapt resource value: 0x7f010075
			public const int cameraTargetLng = 2130772085;
			
			// aapt resource value: 0x7f010076
			public const int cameraTilt = 2130772086;
			
			// aapt resource value: 0x7f010077
			public const int cameraZoom = 2130772087;
			
			// aapt resource value: 0x7f01009a
			public const int confirm_logout = 2130772122;
			
			// aapt resource value: 0x7f0100ac
			public const int cornerRadius = 2130772140;
			
			// aapt resource value: 0x7f0100a8
			public const int crossFadeImage = 2130772136;
			
			// aapt resource value: 0x7f010033
			public const int customNavigationLayout = 2130772019;
			
			// aapt resource value: 0x7f010055
			public const int disableChildrenWhenDisabled = 2130772053;
			
			// aapt resource value: 0x7f010029
			public const int displayOptions = 2130772009;
			
			// aapt resource value: 0x7f01002f
			public const int divider = 2130772015;
			
			// aapt resource value: 0x7f01001c
			public const int dividerHorizontal = 2130771996;
			
			// aapt resource value: 0x7f010057
			public const int dividerPadding = 2130772055;
			
			// aapt resource value: 0x7f01001b
			public const int dividerVertical = 2130771995;
			
			// aapt resource value: 0x7f010094
			public const int done_button_background = 2130772116;
			
			// aapt resource value: 0x7f010092
			public const int done_button_text = 2130772114;
			
			// aapt resource value: 0x7f010022
			public const int dropDownListViewStyle = 2130772002;
			
			// aapt resource value: 0x7f010049
			public const int dropdownListPreferredItemHeight = 2130772041;
			
			// aapt resource value: 0x7f01006c
			public const int expandActivityOverflowButtonDrawable = 2130772076;
			
			// aapt resource value: 0x7f010000
			public const int externalRouteEnabledDrawable = 2130771968;
			
			// aapt resource value: 0x7f01008f
			public const int extra_fields = 2130772111;
			
			// aapt resource value: 0x7f01008b
			public const int fadeDegree = 2130772107;
			
			// aapt resource value: 0x7f01008a
			public const int fadeEnabled = 2130772106;
			
			// aapt resource value: 0x7f0100a7
			public const int fadeImageInOnLoad = 2130772135;
			
			// aapt resource value: 0x7f01009b
			public const int fetch_user_info = 2130772123;
			
			// aapt resource value: 0x7f0100a6
			public const int forceSquare = 2130772134;
			
			// aapt resource value: 0x7f0100a0
			public const int foreground_color = 2130772128;
			
			// aapt resource value: 0x7f0100b0
			public const int handleHeight = 2130772144;
			
			// aapt resource value: 0x7f010027
			public const int height = 2130772007;
			
			// aapt resource value: 0x7f010014
			public const int homeAsUpIndicator = 2130771988;
			
			// aapt resource value: 0x7f010034
			public const int homeLayout = 2130772020;
			
			// aapt resource value: 0x7f0100a4
			public const int horizontal_alignment = 2130772132;
			
			// aapt resource value: 0x7f01002d
			public const int icon = 2130772013;
			
			// aapt resource value: 0x7f01005b
			public const int iconifiedByDefault = 2130772059;
			
			// aapt resource value: 0x7f0100ab
			public const int imageMargin = 2130772139;
			
			// aapt resource value: 0x7f010036
			public const int indeterminateProgressStyle = 2130772022;
			
			// aapt resource value: 0x7f01006b
			public const int initialActivityCount = 2130772075;
			
			// aapt resource value: 0x7f0100b1
			public const int inlineLabels = 2130772145;
			
			// aapt resource value: 0x7f0100a5
			public const int isFixedSize = 2130772133;
			
			// aapt resource value: 0x7f0100ae
			public const int isHeader = 2130772142;
			
			// aapt resource value: 0x7f01005a
			public const int isLightTheme = 2130772058;
			
			// aapt resource value: 0x7f01009f
			public const int is_cropped = 2130772127;
			
			// aapt resource value: 0x7f010038
			public const int itemPadding = 2130772024;
			
			// aapt resource value: 0x7f01004d
			public const int listChoiceBackgroundIndicator = 2130772045;
			
			// aapt resource value: 0x7f010023
			public const int listPopupWindowStyle = 2130772003;
			
			// aapt resource value: 0x7f01001d
			public const int listPreferredItemHeight = 2130771997;
			
			// aapt resource value: 0x7f01001f
			public const int listPreferredItemHeightLarge = 2130771999;
			
			// aapt resource value: 0x7f01001e
			public const int listPreferredItemHeightSmall = 2130771998;
			
			// aapt resource value: 0x7f010020
			public const int listPreferredItemPaddingLeft = 2130772000;
			
			// aapt resource value: 0x7f010021
			public const int listPreferredItemPaddingRight = 2130772001;
			
			// aapt resource value: 0x7f01009c
			public const int login_text = 2130772124;
			
			// aapt resource value: 0x7f01002e
			public const int logo = 2130772014;
			
			// aapt resource value: 0x7f01009d
			public const int logout_text = 2130772125;
			
			// aapt resource value: 0x7f010072
			public const int mapType = 2130772082;
			
			// aapt resource value: 0x7f010001
			public const int mediaRouteButtonStyle = 2130771969;
			
			// aapt resource value: 0x7f010003
			public const int mediaRouteConnectingDrawable = 2130771971;
			
			// aapt resource value: 0x7f010002
			public const int mediaRouteOffDrawable = 2130771970;
			
			// aapt resource value: 0x7f010004
			public const int mediaRouteOnDrawable = 2130771972;
			
			// aapt resource value: 0x7f010080
			public const int mode = 2130772096;
			
			// aapt resource value: 0x7f010095
			public const int multi_select = 2130772117;
			
			// aapt resource value: 0x7f010028
			public const int navigationMode = 2130772008;
			
			// aapt resource value: 0x7f0100a1
			public const int object_id = 2130772129;
			
			// aapt resource value: 0x7f0100a9
			public const int overlayResource = 2130772137;
			
			// aapt resource value: 0x7f01003a
			public const int paddingEnd = 2130772026;
			
			// aapt resource value: 0x7f010039
			public const int paddingStart = 2130772025;
			
			// aapt resource value: 0x7f01004c
			public const int panelMenuListTheme = 2130772044;
			
			// aapt resource value: 0x7f01004b
			public const int panelMenuListWidth = 2130772043;
			
			// aapt resource value: 0x7f01004a
			public const int popupMenuStyle = 2130772042;
			
			// aapt resource value: 0x7f010054
			public const int popupPromptView = 2130772052;
			
			// aapt resource value: 0x7f01009e
			public const int preset_size = 2130772126;
			
			// aapt resource value: 0x7f010037
			public const int progressBarPadding = 2130772023;
			
			// aapt resource value: 0x7f010035
			public const int progressBarStyle = 2130772021;
			
			// aapt resource value: 0x7f010052
			public const int prompt = 2130772050;
			
			// aapt resource value: 0x7f01005c
			public const int queryHint = 2130772060;
			
			// aapt resource value: 0x7f010096
			public const int radius_in_meters = 2130772118;
			
			// aapt resource value: 0x7f010097
			public const int results_limit = 2130772119;
			
			// aapt resource value: 0x7f01005d
			public const int searchDropdownBackground = 2130772061;
			
			// aapt resource value: 0x7f010066
			public const int searchResultListItemHeight = 2130772070;
			
			// aapt resource value: 0x7f01006a
			public const int searchViewAutoCompleteTextView = 2130772074;
			
			// aapt resource value: 0x7f01005e
			public const int searchViewCloseIcon = 2130772062;
			
			// aapt resource value: 0x7f010062
			public const int searchViewEditQuery = 2130772066;
			
			// aapt resource value: 0x7f010063
			public const int searchViewEditQueryBackground = 2130772067;
			
			// aapt resource value: 0x7f01005f
			public const int searchViewGoIcon = 2130772063;
			
			// aapt resource value: 0x7f010060
			public const int searchViewSearchIcon = 2130772064;
			
			// aapt resource value: 0x7f010064
			public const int searchViewTextField = 2130772068;
			
			// aapt resource value: 0x7f010065
			public const int searchViewTextFieldRight = 2130772069;
			
			// aapt resource value: 0x7f010061
			public const int searchViewVoiceIcon = 2130772065;
			
			// aapt resource value: 0x7f010098
			public const int search_text = 2130772120;
			
			// aapt resource value: 0x7f01001a
			public const int selectableItemBackground = 2130771994;
			
			// aapt resource value: 0x7f01008d
			public const int selectorDrawable = 2130772109;
			
			// aapt resource value: 0x7f01008c
			public const int selectorEnabled = 2130772108;
			
			// aapt resource value: 0x7f010088
			public const int shadowDrawable = 2130772104;
			
			// aapt resource value: 0x7f010089
			public const int shadowWidth = 2130772105;
			
			// aapt resource value: 0x7f01004e
			public const int showAsAction = 2130772046;
			
			// aapt resource value: 0x7f010056
			public const int showDividers = 2130772054;
			
			// aapt resource value: 0x7f01008e
			public const int show_pictures = 2130772110;
			
			// aapt resource value: 0x7f010099
			public const int show_search_box = 2130772121;
			
			// aapt resource value: 0x7f010090
			public const int show_title_bar = 2130772112;
			
			// aapt resource value: 0x7f010059
			public const int spinnerDropDownItemStyle = 2130772057;
			
			// aapt resource value: 0x7f010053
			public const int spinnerMode = 2130772051;
			
			// aapt resource value: 0x7f010058
			public const int spinnerStyle = 2130772056;
			
			// aapt resource value: 0x7f0100a2
			public const int style = 2130772130;
			
			// aapt resource value: 0x7f01002a
			public const int subtitle = 2130772010;
			
			// aapt resource value: 0x7f01002c
			public const int subtitleTextStyle = 2130772012;
			
			// aapt resource value: 0x7f0100af
			public const int supportsHeavyAnimation = 2130772143;
			
			// aapt resource value: 0x7f01006e
			public const int textAllCaps = 2130772078;
			
			// aapt resource value: 0x7f010015
			public const int textAppearanceLargePopupMenu = 2130771989;
			
			// aapt resource value: 0x7f010024
			public const int textAppearanceListItem = 2130772004;
			
			// aapt resource value: 0x7f010025
			public const int textAppearanceListItemSmall = 2130772005;
			
			// aapt resource value: 0x7f010068
			public const int textAppearanceSearchResultSubtitle = 2130772072;
			
			// aapt resource value: 0x7f010067
			public const int textAppearanceSearchResultTitle = 2130772071;
			
			// aapt resource value: 0x7f010016
			public const int textAppearanceSmallPopupMenu = 2130771990;
			
			// aapt resource value: 0x7f010069
			public const int textColorSearchUrl = 2130772073;
			
			// aapt resource value: 0x7f010026
			public const int title = 2130772006;
			
			// aapt resource value: 0x7f0100b2
			public const int titleText = 2130772146;
			
			// aapt resource value: 0x7f01002b
			public const int titleTextStyle = 2130772011;
			
			// aapt resource value: 0x7f010093
			public const int title_bar_background = 2130772115;
			
			// aapt resource value: 0x7f010091
			public const int title_text = 2130772113;
			
			// aapt resource value: 0x7f010086
			public const int touchModeAbove = 2130772102;
			
			// aapt resource value: 0x7f010087
			public const int touchModeBehind = 2130772103;
			
			// aapt resource value: 0x7f010078
			public const int uiCompass = 2130772088;
			
			// aapt resource value: 0x7f010079
			public const int uiRotateGestures = 2130772089;
			
			// aapt resource value: 0x7f01007a
			public const int uiScrollGestures = 2130772090;
			
			// aapt resource value: 0x7f01007b
			public const int uiTiltGestures = 2130772091;
			
			// aapt resource value: 0x7f01007c
			public const int uiZoomControls = 2130772092;
			
			// aapt resource value: 0x7f01007d
			public const int uiZoomGestures = 2130772093;
			
			// aapt resource value: 0x7f01007e
			public const int useViewLifecycle = 2130772094;
			
			// aapt resource value: 0x7f010081
			public const int viewAbove = 2130772097;
			
			// aapt resource value: 0x7f010082
			public const int viewBehind = 2130772098;
			
			// aapt resource value: 0x7f010005
			public const int windowActionBar = 2130771973;
			
			// aapt resource value: 0x7f010006
			public const int windowActionBarOverlay = 2130771974;
			
			// aapt resource value: 0x7f010007
			public const int windowSplitActionBar = 2130771975;
			
			// aapt resource value: 0x7f01007f
			public const int zOrderOnTop = 2130772095;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Boolean {
			
			// aapt resource value: 0x7f090000
			public const int abc_action_bar_embed_tabs_pre_jb = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int abc_action_bar_expanded_action_views_exclusive = 2131296257;
			
			// aapt resource value: 0x7f090005
			public const int abc_config_actionMenuItemAllCaps = 2131296261;
			
			// aapt resource value: 0x7f090004
			public const int abc_config_allowActionMenuItemTextWithIcon = 2131296260;
			
			// aapt resource value: 0x7f090003
			public const int abc_config_showMenuShortcutsWhenKeyboardPresent = 2131296259;
			
			// aapt resource value: 0x7f090002
			public const int abc_split_action_bar_is_narrow = 2131296258;
			
			// aapt resource value: 0x7f090006
			public const int is_tablet = 2131296262;
			
			// aapt resource value: 0x7f090007
			public const int supports_heavy_animations = 2131296263;
			
			// aapt resource value: 0x7f090008
			public const int synced_playlist_widget_enabled = 2131296264;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
			
			public const int blur_background_horizontal = 2131296265;
			
			public const int enable_image_fading = 2131296266;
			
			public const int fade_images = 2131296267;
			
			public const int image_fade_enabled = 2131296268;
			
			public const int isTablet = 2131296269;
			
			public const int option_cross_fade_artwork = 2131296270;
			
			public const int supports_heavy_animation = 2131296271;
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f0a007f
			public const int abc_search_url_text_holo = 2131361919;
			
			// aapt resource value: 0x7f0a0000
			public const int abc_search_url_text_normal = 2131361792;
			
			// aapt resource value: 0x7f0a0002
			public const int abc_search_url_text_pressed = 2131361794;
			
			// aapt resource value: 0x7f0a0001
			public const int abc_search_url_text_selected = 2131361793;
			
			// aapt resource value: 0x7f0a006e
			public const int action_bar_subtext = 2131361902;
			
			// aapt resource value: 0x7f0a006d
			public const int action_bar_text = 2131361901;
			
			// aapt resource value: 0x7f0a006c
			public const int action_bar_white = 2131361900;
			
			// aapt resource value: 0x7f0a0038
			public const int activity_background = 2131361848;
			
			// aapt resource value: 0x7f0a0039
			public const int activity_translucent_background = 2131361849;
			
			// aapt resource value: 0x7f0a004d
			public const int ad_upgrade_text = 2131361869;
			
			// aapt resource value: 0x7f0a0080
			public const int adventure_text_enable_color = 2131361920;
			
			// aapt resource value: 0x7f0a0078
			public const int automotive_roadblock_text_color = 2131361912;
			
			// aapt resource value: 0x7f0a0079
			public const int automotive_toast_background = 2131361913;
			
			// aapt resource value: 0x7f0a0073
			public const int catalog_source_list_header_fade_to_color = 2131361907;
			
			// aapt resource value: 0x7f0a000f
			public const int com_facebook_blue = 2131361807;
			
			// aapt resource value: 0x7f0a0016
			public const int com_facebook_likeboxcountview_border_color = 2131361814;
			
			// aapt resource value: 0x7f0a0017
			public const int com_facebook_likeboxcountview_text_color = 2131361815;
			
			// aapt resource value: 0x7f0a0015
			public const int com_facebook_likebutton_text_color = 2131361813;
			
			// aapt resource value: 0x7f0a0014
			public const int com_facebook_likeview_text_color = 2131361812;
			
			// aapt resource value: 0x7f0a0013
			public const int com_facebook_loginview_text_color = 2131361811;
			
			// aapt resource value: 0x7f0a000d
			public const int com_facebook_picker_search_bar_background = 2131361805;
			
			// aapt resource value: 0x7f0a000e
			public const int com_facebook_picker_search_bar_text = 2131361806;
			
			// aapt resource value: 0x7f0a0011
			public const int com_facebook_usersettingsfragment_connected_shadow_color = 2131361809;
			
			// aapt resource value: 0x7f0a0010
			public const int com_facebook_usersettingsfragment_connected_text_color = 2131361808;
			
			// aapt resource value: 0x7f0a0012
			public const int com_facebook_usersettingsfragment_not_connected_text_color = 2131361810;
			
			// aapt resource value: 0x7f0a000c
			public const int common_action_bar_splitter = 2131361804;
			
			// aapt resource value: 0x7f0a0003
			public const int common_signin_btn_dark_text_default = 2131361795;
			
			// aapt resource value: 0x7f0a0005
			public const int common_signin_btn_dark_text_disabled = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int common_signin_btn_dark_text_focused = 2131361798;
			
			// aapt resource value: 0x7f0a0004
			public const int common_signin_btn_dark_text_pressed = 2131361796;
			
			// aapt resource value: 0x7f0a000b
			public const int common_signin_btn_default_background = 2131361803;
			
			// aapt resource value: 0x7f0a0007
			public const int common_signin_btn_light_text_default = 2131361799;
			
			// aapt resource value: 0x7f0a0009
			public const int common_signin_btn_light_text_disabled = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public const int common_signin_btn_light_text_focused = 2131361802;
			
			// aapt resource value: 0x7f0a0008
			public const int common_signin_btn_light_text_pressed = 2131361800;
			
			// aapt resource value: 0x7f0a0081
			public const int common_signin_btn_text_dark = 2131361921;
			
			// aapt resource value: 0x7f0a0082
			public const int common_signin_btn_text_light = 2131361922;
			
			// aapt resource value: 0x7f0a0074
			public const int controlbar_background = 2131361908;
			
			// aapt resource value: 0x7f0a0020
			public const int disabled_text = 2131361824;
			
			// aapt resource value: 0x7f0a002d
			public const int editable_list_background_color = 2131361837;
			
			// aapt resource value: 0x7f0a007d
			public const int exclusive_badge_background_color = 2131361917;
			
			// aapt resource value: 0x7f0a007c
			public const int exclusive_badge_text_color = 2131361916;
			
			// aapt resource value: 0x7f0a0083
			public const int explicit_list_enable_color = 2131361923;
			
			// aapt resource value: 0x7f0a0030
			public const int explicit_red = 2131361840;
			
			// aapt resource value: 0x7f0a001d
			public const int focused = 2131361821;
			
			// aapt resource value: 0x7f0a0040
			public const int grey_button_text_disabled = 2131361856;
			
			// aapt resource value: 0x7f0a003f
			public const int grey_button_text_enabled = 2131361855;
			
			// aapt resource value: 0x7f0a0021
			public const int hint_text = 2131361825;
			
			// aapt resource value: 0x7f0a0067
			public const int hr_megaphone_bg = 2131361895;
			
			// aapt resource value: 0x7f0a0069
			public const int hr_megaphone_body = 2131361897;
			
			// aapt resource value: 0x7f0a006a
			public const int hr_megaphone_find_people = 2131361898;
			
			// aapt resource value: 0x7f0a0084
			public const int hr_megaphone_find_people_color = 2131361924;
			
			// aapt resource value: 0x7f0a006b
			public const int hr_megaphone_find_people_pressed = 2131361899;
			
			// aapt resource value: 0x7f0a0068
			public const int hr_megaphone_title = 2131361896;
			
			// aapt resource value: 0x7f0a0054
			public const int icon_border_color = 2131361876;
			
			// aapt resource value: 0x7f0a0055
			public const int image_overlay_color = 2131361877;
			
			// aapt resource value: 0x7f0a003b
			public const int intro_background = 2131361851;
			
			// aapt resource value: 0x7f0a003e
			public const int intro_edittext_background = 2131361854;
			
			// aapt resource value: 0x7f0a003c
			public const int intro_text_dark = 2131361852;
			
			// aapt resource value: 0x7f0a003d
			public const int intro_text_light = 2131361853;
			
			// aapt resource value: 0x7f0a002c
			public const int list_background_color = 2131361836;
			
			// aapt resource value: 0x7f0a002b
			public const int list_divider_color = 2131361835;
			
			// aapt resource value: 0x7f0a0032
			public const int list_item_circle_icon_outline = 2131361842;
			
			// aapt resource value: 0x7f0a002f
			public const int list_item_remove_icon_outline = 2131361839;
			
			// aapt resource value: 0x7f0a002e
			public const int list_item_selected_color = 2131361838;
			
			// aapt resource value: 0x7f0a0028
			public const int list_primary_text_color = 2131361832;
			
			// aapt resource value: 0x7f0a0029
			public const int list_secondary_text_color = 2131361833;
			
			// aapt resource value: 0x7f0a0024
			public const int list_section_header_background_color = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public const int list_section_header_text_color = 2131361829;
			
			// aapt resource value: 0x7f0a002a
			public const int list_tertiary_text_color = 2131361834;
			
			// aapt resource value: 0x7f0a0031
			public const int list_unavailable_stroke = 2131361841;
			
			// aapt resource value: 0x7f0a007b
			public const int live_badge_background_color = 2131361915;
			
			// aapt resource value: 0x7f0a007a
			public const int live_badge_text_color = 2131361914;
			
			// aapt resource value: 0x7f0a0022
			public const int loading_text = 2131361826;
			
			// aapt resource value: 0x7f0a0051
			public const int navigation_animation_negative_space = 2131361873;
			
			// aapt resource value: 0x7f0a0050
			public const int navigation_group_text_color = 2131361872;
			
			// aapt resource value: 0x7f0a0052
			public const int navigation_item_pressed = 2131361874;
			
			// aapt resource value: 0x7f0a0053
			public const int navigation_menu_background = 2131361875;
			
			// aapt resource value: 0x7f0a004f
			public const int navigation_menu_text_unselected = 2131361871;
			
			// aapt resource value: 0x7f0a0057
			public const int notification_action_separator_background_color = 2131361879;
			
			// aapt resource value: 0x7f0a0063
			public const int notification_shelf_background = 2131361891;
			
			// aapt resource value: 0x7f0a007e
			public const int onboarding_modal_header_background_color = 2131361918;
			
			// aapt resource value: 0x7f0a0056
			public const int placeholder_color = 2131361878;
			
			// aapt resource value: 0x7f0a004a
			public const int player_artwork_text_shield = 2131361866;
			
			// aapt resource value: 0x7f0a0044
			public const int player_background_color = 2131361860;
			
			// aapt resource value: 0x7f0a0049
			public const int player_background_shade_darken = 2131361865;
			
			// aapt resource value: 0x7f0a0045
			public const int player_list_background_color = 2131361861;
			
			// aapt resource value: 0x7f0a0033
			public const int player_list_item_selected_color = 2131361843;
			
			// aapt resource value: 0x7f0a0085
			public const int player_list_item_text_color = 2131361925;
			
			// aapt resource value: 0x7f0a0034
			public const int player_list_text_color = 2131361844;
			
			// aapt resource value: 0x7f0a0035
			public const int player_list_text_unavailable_color = 2131361845;
			
			// aapt resource value: 0x7f0a0046
			public const int player_song_info_text = 2131361862;
			
			// aapt resource value: 0x7f0a0086
			public const int primary_list_enable_color = 2131361926;
			
			// aapt resource value: 0x7f0a0019
			public const int selbevio_background_gray = 2131361817;
			
			// aapt resource value: 0x7f0a0018
			public const int selbevio_blue = 2131361816;
			
			// aapt resource value: 0x7f0a001b
			public const int selbevio_dark_text = 2131361819;
			
			// aapt resource value: 0x7f0a001a
			public const int selbevio_gray_text = 2131361818;
			
			// aapt resource value: 0x7f0a001c
			public const int selbevio_light_gray = 2131361820;
			
			// aapt resource value: 0x7f0a0041
			public const int review_link_color = 2131361857;
			
			// aapt resource value: 0x7f0a0087
			public const int secondary_list_enable_color = 2131361927;
			
			// aapt resource value: 0x7f0a0047
			public const int seek_bar_current_time = 2131361863;
			
			// aapt resource value: 0x7f0a0048
			public const int seek_bar_duration = 2131361864;
			
			// aapt resource value: 0x7f0a001e
			public const int selected = 2131361822;
			
			// aapt resource value: 0x7f0a003a
			public const int signup_table_background = 2131361850;
			
			// aapt resource value: 0x7f0a0026
			public const int source_list_footer_grey_background = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public const int source_list_footer_text_color = 2131361831;
			
			// aapt resource value: 0x7f0a0023
			public const int source_list_header_background = 2131361827;
			
			// aapt resource value: 0x7f0a0076
			public const int spotlight_item_text_color_light = 2131361910;
			
			// aapt resource value: 0x7f0a005f
			public const int station_icon_blue_fill = 2131361887;
			
			// aapt resource value: 0x7f0a005e
			public const int station_icon_dark_outline = 2131361886;
			
			// aapt resource value: 0x7f0a0065
			public const int stations_welcome_blue = 2131361893;
			
			// aapt resource value: 0x7f0a0064
			public const int stations_welcome_font_color = 2131361892;
			
			// aapt resource value: 0x7f0a0066
			public const int stations_welcome_green = 2131361894;
			
			// aapt resource value: 0x7f0a0061
			public const int suggested_user_add_icon_outline = 2131361889;
			
			// aapt resource value: 0x7f0a0060
			public const int suggested_user_list_header_text_color = 2131361888;
			
			// aapt resource value: 0x7f0a0062
			public const int suggested_user_list_item_color = 2131361890;
			
			// aapt resource value: 0x7f0a005a
			public const int suggested_users_button_pressed_overlay = 2131361882;
			
			// aapt resource value: 0x7f0a005b
			public const int suggested_users_facebook_connect_default = 2131361883;
			
			// aapt resource value: 0x7f0a005c
			public const int suggested_users_twitter_connect_default = 2131361884;
			
			// aapt resource value: 0x7f0a006f
			public const int swipe_refresh_color1 = 2131361903;
			
			// aapt resource value: 0x7f0a0070
			public const int swipe_refresh_color2 = 2131361904;
			
			// aapt resource value: 0x7f0a0071
			public const int swipe_refresh_color3 = 2131361905;
			
			// aapt resource value: 0x7f0a0072
			public const int swipe_refresh_color4 = 2131361906;
			
			// aapt resource value: 0x7f0a0088
			public const int tertiary_list_enable_color = 2131361928;
			
			// aapt resource value: 0x7f0a0075
			public const int text_overlay_background_color = 2131361909;
			
			// aapt resource value: 0x7f0a0089
			public const int theme_selbevio_navigation_item_color = 2131361929;
			
			// aapt resource value: 0x7f0a004e
			public const int theme_selbevio_navigation_menu_item_selected = 2131361870;
			
			// aapt resource value: 0x7f0a001f
			public const int transparent = 2131361823;
			
			// aapt resource value: 0x7f0a0042
			public const int upgrade_button_color = 2131361858;
			
			// aapt resource value: 0x7f0a0043
			public const int upgrade_button_pressed_color = 2131361859;
			
			// aapt resource value: 0x7f0a005d
			public const int user_add_icon_outline = 2131361885;
			
			// aapt resource value: 0x7f0a0058
			public const int user_grid_button = 2131361880;
			
			// aapt resource value: 0x7f0a0059
			public const int user_grid_button_pressed = 2131361881;
			
			// aapt resource value: 0x7f0a0036
			public const int user_text_focused = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public const int user_text_unfocused = 2131361847;
			
			// aapt resource value: 0x7f0a004b
			public const int vote_icon_green_fill = 2131361867;
			
			// aapt resource value: 0x7f0a004c
			public const int vote_icon_red_fill = 2131361868;
			
			// aapt resource value: 0x7f0a0077
			public const int youfm_list_item_background_color = 2131361911;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
			
			public const int AAAAAA = 2131361930;
			
			public const int D0D0D0 = 2131361931;
			
			public const int album_placeholder_grid = 2131361932;
			
			public const int background_unavailableitem = 2131361933;
			
			public const int badge_following = 2131361934;
			
			public const int badge_following_text = 2131361935;
			
			public const int badge_type_text_live_color = 2131361936;
			
			public const int black_42pct = 2131361937;
			
			public const int black_grey_selector = 2131361938;
			
			public const int completed_white = 2131361939;
			
			public const int content_default_primary_text_color = 2131361940;
			
			public const int dark_wide_header_icon_background = 2131361941;
			
			public const int effective_white = 2131361942;
			
			public const int gray_darkest = 2131361943;
			
			public const int gray_medium = 2131361944;
			
			public const int header = 2131361945;
			
			public const int header_icon_background = 2131361946;
			
			public const int header_icon_text_color = 2131361947;
			
			public const int image_overlay = 2131361948;
			
			public const int image_placeholder_color = 2131361949;
			
			public const int light_grey_selector = 2131361950;
			
			public const int list_item_unavailable = 2131361951;
			
			public const int miniplayer_drawer_indicator_text = 2131361952;
			
			public const int opaque_black = 2131361953;
			
			public const int player_artwork_color_filter = 2131361954;
			
			public const int purple_blue_selector = 2131361955;
			
			public const int red = 2131361956;
			
			public const int selbevio_blue_selector = 2131361957;
			
			public const int selbevio_dark_blue = 2131361958;
			
			public const int selbevio_light_blue = 2131361959;
			
			public const int selbevio_loading_interstitial_background = 2131361960;
			
			public const int selbevio_white = 2131361961;
			
			public const int spotlight_list_background_color = 2131361962;
			
			public const int subtitle = 2131361963;
			
			public const int teal = 2131361964;
			
			public const int textColorPrimary = 2131361965;
			
			public const int unavailable_list_item = 2131361966;
			
			public const int white = 2131361967;
			
			public const int wide_header_icon_background = 2131361968;
		}
	}
}
#pragma warning restore 1591

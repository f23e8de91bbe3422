#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	public partial class Resource {
		
		public partial class String {
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}

		public class Style {
			
			public const int ActionButtonStyle = 2131230940;
			
			public const int ActivityStreamTitleStyle = 2131230960;
			
			public const int ActivityStreamUserLinkStyle = 2131230962;
			
			public const int ActivityStreamWhenStyle = 2131230961;
			
			public const int AdventureTextStyle = 2131230963;
			
			public const int AlbumShadowBackgroundStyle = 2131230915;
			
			public const int AutomotiveContentButton = 2131231043;
			
			public const int AutomotiveGridViewStyle = 2131230890;
			
			public const int AutomotiveListEmptyPrimaryTextStyle = 2131230886;
			
			public const int AutomotiveListItemPrimaryTextStyle = 2131231047;
			
			public const int AutomotiveListItemSecondaryTextStyle = 2131231048;
			
			public const int AutomotiveListItemTextBaseStyle = 2131231046;
			
			public const int AutomotivePlayerControls = 2131231044;
			
			public const int AutomotiveRoadBlockTextStyle = 2131231050;
			
			public const int AutomotiveSearchTextStyle = 2131231049;
			
			public const int AutomotiveSegmentedControl = 2131231041;
			
			public const int AutomotiveSegmentedControlSegment = 2131231042;
			
			public const int AutomotiveSingleLineTextStyle = 2131231051;
			
			public const int BadgeStyle = 2131230916;
			
			public const int BaseGridViewStyle = 2131230889;
			
			public const int BasePlayerFooterText = 2131230978;
			
			public const int ControlsParentContainer = 2131230971;
			
			public const int CriticsReviewText = 2131230936;
			
			public const int DeleteButtonStyle = 2131230942;
			
			public const int Dialog_ModalAnimation = 2131230988;
			
			public const int Dialog_ModalFadeInFadeOut = 2131230989;
			
			public const int Dialog_ModalFadeInSlideOut = 2131230990;
			
			public const int EditableListItemPrimaryTextStyle = 2131230909;
			
			public const int EditableListItemSecondaryTextStyle = 2131230910;
			
			public const int EditableListItemUnavailableStyle = 2131230911;
			
			public const int FooterView = 2131230977;
			
			public const int GridViewItemExplicitStyle = 2131230892;
			
			public const int GridViewItemTextBaseStyle = 2131230891;
			
			public const int HoloProgressBarHorizontal = 2131230872;
			
			public const int IntroListContainer = 2131230947;
			
			public const int IntroListDescription = 2131230950;
			
			public const int IntroListIcon = 2131230948;
			
			public const int IntroListTitle = 2131230949;
			
			public const int ListEmptyLayoutStyle = 2131230883;
			
			public const int ListEmptyPrimaryTextStyle = 2131230885;
			
			public const int ListEmptySecondaryTextStyle = 2131230887;
			
			public const int ListEmptyTextStyle = 2131230884;
			
			public const int ListErrorButtonStyle = 2131230888;
			
			public const int ListItemDescTextStyle = 2131230900;
			
			public const int ListItemDimmedTextStyle = 2131230902;
			
			public const int ListItemExplicitStyle = 2131230895;
			
			public const int ListItemPrimaryTextStyle = 2131230897;
			
			public const int ListItemSecondaryTextStyle = 2131230898;
			
			public const int ListItemTertiaryTextStyle = 2131230899;
			
			public const int ListItemTextBaseStyle = 2131230893;
			
			public const int ListItemTextPlaybackStyle = 2131230894;
			
			public const int ListItemTrackNumberStyle = 2131230901;
			
			public const int ListItemUnavailableStyle = 2131230896;
			
			public const int ListSectionHeader = 2131230956;
			
			public const int ListSectionHeaderDimensions = 2131230955;
			
			public const int ListViewStyle = 2131230882;
			
			public const int LiveEventListItemIconPrimaryTextStyle = 2131230907;
			
			public const int LiveEventListItemIconSecondaryTextStyle = 2131230908;
			
			public const int LiveEventListItemPrimaryTextStyle = 2131230905;
			
			public const int LiveEventListItemSecondaryTextStyle = 2131230906;
			
			public const int ManageDownloadsPrimaryTextStyle = 2131231039;
			
			public const int MegaphonePrimaryTextStyle = 2131231034;
			
			public const int MegaphoneSecondaryTextStyle = 2131231035;
			
			public const int MegaphoneTextPositioning = 2131231033;
			
			public const int MultipleUpgradeHeadline = 2131231008;
			
			public const int MultipleUpgradeSecondary = 2131231009;
			
			public const int MultipleUpsellBackground = 2131231010;
			
			public const int MultipleUpsellCheckbox = 2131231013;
			
			public const int MultipleUpsellDescLabel = 2131231012;
			
			public const int MultipleUpsellFreeStationsButton = 2131231011;
			
			public const int MultipleUpsellHeadline = 2131231006;
			
			public const int MultipleUpsellSecondary = 2131231007;
			
			public const int NavigationListSectionHeader = 2131230957;
			
			public const int NotificationShelf = 2131230999;
			
			public const int NotificationShelfText = 2131230996;
			
			public const int NotificationShelfTextPrimary = 2131230997;
			
			public const int NotificationShelfTextSecondary = 2131230998;
			
			public const int NotificationText = 2131230938;
			
			public const int NotificationTitle = 2131230937;
			
			public const int PersonalizedRadioPrimaryTextStyle = 2131231037;
			
			public const int PersonalizedRadioSecondaryTextStyle = 2131231038;
			
			public const int PillButton = 2131231036;
			
			public const int PlaceholderTextStyle = 2131231030;
			
			public const int PlaybackSettingsListItem = 2131230986;
			
			public const int PlayerAdInterruptionText = 2131230975;
			
			public const int PlayerAdUpgradeText = 2131230976;
			
			public const int PlayerAdvertisementTextViewHeader = 2131230967;
			
			public const int PlayerControlImage = 2131230969;
			
			public const int PlayerControls = 2131230968;
			
			public const int PlayerDetailSongInfo = 2131230972;
			
			public const int PlayerDetailsSongInfoBox = 2131230973;
			
			public const int PlayerListItemSmallTextStyle = 2131230913;
			
			public const int PlayerListItemTextStyle = 2131230912;
			
			public const int PlayerListItemUnavailableTextStyle = 2131230914;
			
			public const int PlayerListViewStyle = 2131230966;
			
			public const int PlayerSeekbar = 2131230970;
			
			public const int PlayerTextWithShadow = 2131230974;
			
			public const int Selbevio_ActionBar_SubtitleTextStyle = 2131230868;
			
			public const int Selbevio_ActionBar_TitleTextStyle = 2131230867;
			
			public const int Selbevio_Spinner_DropDown_ActionBar = 2131230869;
			
			public const int SelbevioButton = 2131230943;
			
			public const int SelbevioButton_Borderless = 2131230945;
			
			public const int SelbevioButton_Grey = 2131230944;
			
			public const int SelbevioDialogTitleBarStyle = 2131230984;
			
			public const int SelbevioDialogTitleTextStyle = 2131230983;
			
			public const int SelbevioFBLoginButton = 2131230946;
			
			public const int SelbevioProgressBar = 2131230873;
			
			public const int SelbevioProgressBar_AudioFx = 2131230877;
			
			public const int SelbevioProgressBar_AutomotivePlayer = 2131231045;
			
			public const int SelbevioProgressBar_Player = 2131230875;
			
			public const int SelbevioProgressBar_PresetControl = 2131230876;
			
			public const int SelbevioProgressBar_SyncNotification = 2131230874;
			
			public const int SelbevioProgressSpinner = 2131230878;
			
			public const int SelbevioProgressSpinner_ListProgress = 2131230880;
			
			public const int SelbevioProgressSpinner_Player = 2131230965;
			
			public const int SelbevioProgressSpinner_PlaylistArtwork = 2131230964;
			
			public const int SelbevioProgressSpinner_Small = 2131230879;
			
			public const int SelbevioSwitch = 2131230939;
			
			public const int ReorderHandleStyle = 2131230941;
			
			public const int ReviewsHeaderText = 2131230935;
			
			public const int SearchBarTextStyle = 2131231029;
			
			public const int SearchViewStyle = 2131231015;
			
			public const int SegmentedControl = 2131231040;
			
			public const int SelectDownloadsPlaceholderListItemStyle = 2131231032;
			
			public const int SelectTakeoverIntroductionSection = 2131231026;
			
			public const int SelectTakeoverIntroductionSubtitle = 2131231025;
			
			public const int SelectTakeoverIntroductionTitle = 2131231024;
			
			public const int SelectTakeoverSelbevioLogo = 2131231055;
			
			public const int SettingsFocusableListItem = 2131230987;
			
			public const int SettingsListItem = 2131230985;
			
			public const int SignUpRegistrationEntry = 2131230953;
			
			public const int SignUpRegistrationLabel = 2131230951;
			
			public const int SignUpRegistrationMicroEntry = 2131230954;
			
			public const int SignUpRegistrationMicroLabel = 2131230952;
			
			public const int SourceFooterDescriptionText = 2131230931;
			
			public const int SourceFooterDivider = 2131230933;
			
			public const int SourceFooterLabelText = 2131230930;
			
			public const int SourceFooterMoreButton = 2131230934;
			
			public const int SourceFooterNumberText = 2131230932;
			
			public const int SourceHeaderBaseStyle = 2131230917;
			
			public const int SourceHeaderContainerBaseStyle = 2131230919;
			
			public const int SourceHeaderContainerDarkStyle = 2131230926;
			
			public const int SourceHeaderContainerLightStyle = 2131230922;
			
			public const int SourceHeaderDescriptionDarkStyle = 2131230929;
			
			public const int SourceHeaderDescriptionLightStyle = 2131230925;
			
			public const int SourceHeaderImageBaseStyle = 2131230920;
			
			public const int SourceHeaderMetadataContainerStyle = 2131230921;
			
			public const int SourceHeaderNameDarkStyle = 2131230927;
			
			public const int SourceHeaderNameLightStyle = 2131230923;
			
			public const int SourceHeaderSubtitleDarkStyle = 2131230928;
			
			public const int SourceHeaderSubtitleLightStyle = 2131230924;
			
			public const int SourceHeaderTextViewBaseStyle = 2131230918;
			
			public const int StationTunePresetLabel = 2131231014;
			
			public const int StationsOnboardingHeadingTextStyle = 2131230992;
			
			public const int StationsOnboardingHighlightedTextStyle = 2131230993;
			
			public const int StationsOnboardingPrimaryTextStyle = 2131230994;
			
			public const int StationsOnboardingSecondaryTextStyle = 2131230995;
			
			public const int StationsOnboardingTextStyle = 2131230991;
			
			public const int TasteProfileListItemStyle = 2131231031;
			
			public const int TextAppearance = 2131230862;
			
			public const int TextAppearance_AppCompat_Base_CompactMenu_Dialog = 2131230823;
			
			public const int TextAppearance_AppCompat_Base_SearchResult = 2131230833;
			
			public const int TextAppearance_AppCompat_Base_SearchResult_Subtitle = 2131230835;
			
			public const int TextAppearance_AppCompat_Base_SearchResult_Title = 2131230834;
			
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Large = 2131230829;
			
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Small = 2131230830;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult = 2131230836;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Subtitle = 2131230838;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Title = 2131230837;
			
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Large = 2131230831;
			
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Small = 2131230832;
			
			public const int TextAppearance_AppCompat_Light_SearchResult_Subtitle = 2131230777;
			
			public const int TextAppearance_AppCompat_Light_SearchResult_Title = 2131230776;
			
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Large = 2131230772;
			
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Small = 2131230773;
			
			public const int TextAppearance_AppCompat_SearchResult_Subtitle = 2131230775;
			
			public const int TextAppearance_AppCompat_SearchResult_Title = 2131230774;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Menu = 2131230750;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle = 2131230730;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse = 2131230732;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title = 2131230729;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse = 2131230731;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle = 2131230754;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle_Inverse = 2131230756;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title = 2131230753;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title_Inverse = 2131230755;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Menu = 2131230808;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle = 2131230810;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle_Inverse = 2131230812;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title = 2131230809;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title_Inverse = 2131230811;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle = 2131230805;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle_Inverse = 2131230807;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title = 2131230804;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title_Inverse = 2131230806;
			
			public const int TextAppearance_AppCompat_Widget_Base_DropDownItem = 2131230821;
			
			public const int TextAppearance_AppCompat_Widget_DropDownItem = 2131230757;
			
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Large = 2131230770;
			
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Small = 2131230771;
			
			public const int TextAppearance_Large = 2131230863;
			
			public const int TextAppearance_Medium = 2131230864;
			
			public const int TextAppearance_Small = 2131230865;
			
			public const int TextAppearance_Widget_AppCompat_Base_ExpandedMenu_Item = 2131230822;
			
			public const int TextAppearance_Widget_AppCompat_ExpandedMenu_Item = 2131230764;
			
			public const int Theme_AppCompat = 2131230843;
			
			public const int Theme_AppCompat_Base_CompactMenu = 2131230853;
			
			public const int Theme_AppCompat_Base_CompactMenu_Dialog = 2131230854;
			
			public const int Theme_AppCompat_CompactMenu = 2131230846;
			
			public const int Theme_AppCompat_CompactMenu_Dialog = 2131230847;
			
			public const int Theme_AppCompat_Light = 2131230844;
			
			public const int Theme_AppCompat_Light_DarkActionBar = 2131230845;
			
			public const int Theme_Automotive = 2131230860;
			
			public const int Theme_Base = 2131230848;
			
			public const int Theme_Base_AppCompat = 2131230850;
			
			public const int Theme_Base_AppCompat_Light = 2131230851;
			
			public const int Theme_Base_AppCompat_Light_DarkActionBar = 2131230852;
			
			public const int Theme_Base_Light = 2131230849;
			
			public const int Theme_BaseTheme = 2131230858;
			
			public const int Theme_ListActivity = 2131230881;
			
			public const int Theme_MediaRouter = 2131230722;
			
			public const int Theme_MediaRouter_Light = 2131230723;
			
			public const int Theme_NoTitle = 2131230859;
			
			public const int Theme_SelbevioSplash = 2131230861;
			
			public const int UnlockTasteProfileListItemTextStyle = 2131231028;
			
			public const int UnlockTasteProfileTextStyle = 2131231027;
			
			public const int UpsellBackground = 2131231004;
			
			public const int UpsellContainer = 2131231000;
			
			public const int UpsellFreeStationsButton = 2131231005;
			
			public const int UpsellHardwareImage = 2131231052;
			
			public const int UpsellHeadline = 2131231002;
			
			public const int UpsellLogo = 2131231001;
			
			public const int UpsellSecondary = 2131231003;
			
			public const int UserInfoTextStyle = 2131230958;
			
			public const int UserMigrationFeatureGroup = 2131231053;
			
			public const int UserMigrationFeatures = 2131231056;
			
			public const int UserMigrationOkButton = 2131231054;
			
			public const int UserMigrationQualitySection = 2131231023;
			
			public const int UserMigrationSelbevioLogo = 2131231021;
			
			public const int UserMigrationSection = 2131231022;
			
			public const int UserMigrationSectionContent = 2131231019;
			
			public const int UserMigrationSectionTitle = 2131231018;
			
			public const int UserMigrationSubtitle = 2131231017;
			
			public const int UserMigrationTitle = 2131231016;
			
			public const int UserMigrationUrl = 2131231020;
			
			public const int UserNumericTextStyle = 2131230959;
			
			public const int WebViewPrimaryTextStyle = 2131230903;
			
			public const int WebViewSecondaryTextStyle = 2131230904;
			
			public const int Widget_AppCompat_ActionBar = 2131230724;
			
			public const int Widget_AppCompat_ActionBar_Solid = 2131230726;
			
			public const int Widget_AppCompat_ActionBar_TabBar = 2131230741;
			
			public const int Widget_AppCompat_ActionBar_TabText = 2131230747;
			
			public const int Widget_AppCompat_ActionBar_TabView = 2131230744;
			
			public const int Widget_AppCompat_ActionButton = 2131230735;
			
			public const int Widget_AppCompat_ActionButton_CloseMode = 2131230737;
			
			public const int Widget_AppCompat_ActionButton_Overflow = 2131230739;
			
			public const int Widget_AppCompat_ActionMode = 2131230751;
			
			public const int Widget_AppCompat_ActivityChooserView = 2131230780;
			
			public const int Widget_AppCompat_AutoCompleteTextView = 2131230778;
			
			public const int Widget_AppCompat_Base_ActionBar = 2131230782;
			
			public const int Widget_AppCompat_Base_ActionBar_Solid = 2131230784;
			
			public const int Widget_AppCompat_Base_ActionBar_TabBar = 2131230793;
			
			public const int Widget_AppCompat_Base_ActionBar_TabText = 2131230799;
			
			public const int Widget_AppCompat_Base_ActionBar_TabView = 2131230796;
			
			public const int Widget_AppCompat_Base_ActionButton = 2131230787;
			
			public const int Widget_AppCompat_Base_ActionButton_CloseMode = 2131230789;
			
			public const int Widget_AppCompat_Base_ActionButton_Overflow = 2131230791;
			
			public const int Widget_AppCompat_Base_ActionMode = 2131230802;
			
			public const int Widget_AppCompat_Base_ActivityChooserView = 2131230841;
			
			public const int Widget_AppCompat_Base_AutoCompleteTextView = 2131230839;
			
			public const int Widget_AppCompat_Base_DropDownItem_Spinner = 2131230817;
			
			public const int Widget_AppCompat_Base_ListPopupWindow = 2131230825;
			
			public const int Widget_AppCompat_Base_ListView_DropDown = 2131230819;
			
			public const int Widget_AppCompat_Base_ListView_Menu = 2131230824;
			
			public const int Widget_AppCompat_Base_PopupMenu = 2131230827;
			
			public const int Widget_AppCompat_Base_ProgressBar = 2131230814;
			
			public const int Widget_AppCompat_Base_ProgressBar_Horizontal = 2131230813;
			
			public const int Widget_AppCompat_Base_Spinner = 2131230815;
			
			public const int Widget_AppCompat_DropDownItem_Spinner = 2131230760;
			
			public const int Widget_AppCompat_Light_ActionBar = 2131230725;
			
			public const int Widget_AppCompat_Light_ActionBar_Solid = 2131230727;
			
			public const int Widget_AppCompat_Light_ActionBar_Solid_Inverse = 2131230728;
			
			public const int Widget_AppCompat_Light_ActionBar_TabBar = 2131230742;
			
			public const int Widget_AppCompat_Light_ActionBar_TabBar_Inverse = 2131230743;
			
			public const int Widget_AppCompat_Light_ActionBar_TabText = 2131230748;
			
			public const int Widget_AppCompat_Light_ActionBar_TabText_Inverse = 2131230749;
			
			public const int Widget_AppCompat_Light_ActionBar_TabView = 2131230745;
			
			public const int Widget_AppCompat_Light_ActionBar_TabView_Inverse = 2131230746;
			
			public const int Widget_AppCompat_Light_ActionButton = 2131230736;
			
			public const int Widget_AppCompat_Light_ActionButton_CloseMode = 2131230738;
			
			public const int Widget_AppCompat_Light_ActionButton_Overflow = 2131230740;
			
			public const int Widget_AppCompat_Light_ActionMode_Inverse = 2131230752;
			
			public const int Widget_AppCompat_Light_ActivityChooserView = 2131230781;
			
			public const int Widget_AppCompat_Light_AutoCompleteTextView = 2131230779;
			
			public const int Widget_AppCompat_Light_Base_ActionBar = 2131230783;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid = 2131230785;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid_Inverse = 2131230786;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar = 2131230794;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar_Inverse = 2131230795;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText = 2131230800;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText_Inverse = 2131230801;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView = 2131230797;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView_Inverse = 2131230798;
			
			public const int Widget_AppCompat_Light_Base_ActionButton = 2131230788;
			
			public const int Widget_AppCompat_Light_Base_ActionButton_CloseMode = 2131230790;
			
			public const int Widget_AppCompat_Light_Base_ActionButton_Overflow = 2131230792;
			
			public const int Widget_AppCompat_Light_Base_ActionMode_Inverse = 2131230803;
			
			public const int Widget_AppCompat_Light_Base_ActivityChooserView = 2131230842;
			
			public const int Widget_AppCompat_Light_Base_AutoCompleteTextView = 2131230840;
			
			public const int Widget_AppCompat_Light_Base_DropDownItem_Spinner = 2131230818;
			
			public const int Widget_AppCompat_Light_Base_ListPopupWindow = 2131230826;
			
			public const int Widget_AppCompat_Light_Base_ListView_DropDown = 2131230820;
			
			public const int Widget_AppCompat_Light_Base_PopupMenu = 2131230828;
			
			public const int Widget_AppCompat_Light_Base_Spinner = 2131230816;
			
			public const int Widget_AppCompat_Light_DropDownItem_Spinner = 2131230761;
			
			public const int Widget_AppCompat_Light_ListPopupWindow = 2131230766;
			
			public const int Widget_AppCompat_Light_ListView_DropDown = 2131230763;
			
			public const int Widget_AppCompat_Light_PopupMenu = 2131230768;
			
			public const int Widget_AppCompat_Light_Spinner_DropDown_ActionBar = 2131230759;
			
			public const int Widget_AppCompat_ListPopupWindow = 2131230765;
			
			public const int Widget_AppCompat_ListView_DropDown = 2131230762;
			
			public const int Widget_AppCompat_ListView_Menu = 2131230769;
			
			public const int Widget_AppCompat_PopupMenu = 2131230767;
			
			public const int Widget_AppCompat_ProgressBar = 2131230734;
			
			public const int Widget_AppCompat_ProgressBar_Horizontal = 2131230733;
			
			public const int Widget_AppCompat_Spinner_DropDown_ActionBar = 2131230758;
			
			public const int Widget_MediaRouter_Light_MediaRouteButton = 2131230721;
			
			public const int Widget_MediaRouter_MediaRouteButton = 2131230720;
			
			public const int Widget_Selbevio_ActionBar = 2131230866;
			
			public const int Widget_Selbevio_TabBarStyle = 2131230870;
			
			public const int Widget_Selbevio_TabText = 2131230871;
			
			public const int WidgetContainer = 2131230979;
			
			public const int WidgetLogo = 2131230980;
			
			public const int WidgetTextPrimary = 2131230981;
			
			public const int WidgetTextSecondary = 2131230982;
			
			public const int com_facebook_loginview_default_style = 2131230855;
			
			public const int com_facebook_loginview_silver_style = 2131230856;
			
			public const int tooltip_bubble_text = 2131230857;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
			
			public const int DialogFadeAnimation = 2131231057;
			
			public const int ListItemLiveEventPrimaryTextView = 2131231058;
			
			public const int ListItemLiveEventSecondaryTextView = 2131231059;
			
			public const int LiveEventPrimaryTextView = 2131231060;
			
			public const int LiveEventSecondaryTextView = 2131231061;
			
			public const int ModalFragmentWrapper_AnimationStyle = 2131231062;
			
			public const int SelbevioTheme = 2131231063;
			
			public const int Theme_DialogWhenLarge = 2131231064;
			
			public const int Theme_Selbevio = 2131231065;
			
			public const int TitleItemPrimaryTextView = 2131231066;
			
			public const int TitleItemSecondaryTextView = 2131231067;
			
			public const int user_link_text = 2131231068;
		}
		
		public class Xml {
			
			public const int player_widget_intermediate = 2131034112;
			
			public const int player_widget_large = 2131034113;
			
			public const int player_widget_small = 2131034114;
			
			public const int theme_amazon_search_info = 2131034115;
			
			public const int theme_barnesandnoble_search_info = 2131034116;
			
			public const int theme_debug_search_info = 2131034117;
			
			public const int theme_oi_search_info = 2131034118;
			
			public const int theme_selbevio_search_info = 2131034119;
			
			public const int widget_synced_playlists = 2131034120;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591

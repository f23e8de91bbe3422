#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	/// <summary>Auto-generated resource definitions</summary>
	public partial class Resource {
		
		public class Integer {
			
			// aapt resource value: 0x7f0c0000
			public const int abc_max_action_buttons = 2131492864;
			
			// aapt resource value: 0x7f0c0002
			public const int automotive_grid_view_columns = 2131492866;
			
			// aapt resource value: 0x7f0c0008
			public const int default_rounded_image_corner_radius = 2131492872;
			
			// aapt resource value: 0x7f0c0001
			public const int google_play_services_version = 2131492865;
			
			// aapt resource value: 0x7f0c0004
			public const int grid_cards_to_load = 2131492868;
			
			// aapt resource value: 0x7f0c0006
			public const int grid_num_cols_landscape = 2131492870;
			
			// aapt resource value: 0x7f0c0005
			public const int grid_num_cols_portrait = 2131492869;
			
			// aapt resource value: 0x7f0c0003
			public const int grid_view_columns = 2131492867;
			
			// aapt resource value: 0x7f0c0007
			public const int slide_in_no_fade_anim_duration = 2131492871;
			
			// aapt resource value: 0x7f0c000b
			public const int spotlight_carousel_template_item_display_count = 2131492875;
			
			// aapt resource value: 0x7f0c000a
			public const int spotlight_listview_template_item_display_count = 2131492874;
			
			// aapt resource value: 0x7f0c000c
			public const int spotlight_onboarding_carousel_num_columns = 2131492876;
			
			// aapt resource value: 0x7f0c000e
			public const int table_grid_num_cols_landscape = 2131492878;
			
			// aapt resource value: 0x7f0c000d
			public const int table_grid_num_cols_portrait = 2131492877;
			
			// aapt resource value: 0x7f0c0009
			public const int upsell_notification_visible_millis = 2131492873;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
			
			public const int cols_landscape = 2131492879;
			
			public const int cols_portrait = 2131492880;
			
			public const int column_count = 2131492881;
			
			public const int downloads_album_grid_columns = 2131492882;
			
			public const int grid_columns = 2131492883;
			
			public const int grid_view_span_size = 2131492884;
			
			public const int num_tasteday_spotlight_station_columns = 2131492885;
			
			public const int old_gamepad_feedback_transition_slide_in_seconds = 2131492886;
			
			public const int page_size = 2131492887;
			
			public const int playback_label_minimum_required_tracks = 2131492888;
			
			public const int popular_top_level_enabled = 2131492889;
			
			public const int recommendations_phone_per_page = 2131492890;
			
			public const int spotlight_carousel_max_display_items = 2131492891;
			
			public const int spotlight_grid_columns = 2131492892;
			
			public const int tablet_cols_landscape = 2131492893;
			
			public const int tablet_cols_portrait = 2131492894;
			
			public const int top_charts_folders_grid_columns = 2131492895;
		}
		
		public class Layout {
			
			public const int station_tuning = 2130903901;
			
			public const int tutorial = 2130903902;
			
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_decor = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int abc_action_bar_decor_include = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int abc_action_bar_decor_overlay = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int abc_action_bar_home = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int abc_action_bar_tab = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int abc_action_bar_tabbar = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int abc_action_bar_title_item = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int abc_action_bar_view_list_nav_layout = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int abc_action_menu_item_layout = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int abc_action_menu_layout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int abc_action_mode_bar = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int abc_action_mode_close_item = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int abc_activity_chooser_view = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int abc_activity_chooser_view_include = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int abc_activity_chooser_view_list_item = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int abc_expanded_menu_layout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_checkbox = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_icon = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int abc_list_menu_item_layout = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int abc_list_menu_item_radio = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int abc_popup_menu_item_layout = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int abc_search_dropdown_item_icons_2line = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int abc_search_view = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int action_bar_scope = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int adventure_slider_inline = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int adventure_slider_multiline = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int artist_view = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int audio_effects = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int auto_play_footer = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int automotive_collection_list_view = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int automotive_fragments_grid = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int automotive_fragments_list = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int automotive_grid_list_item = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int automotive_keep_listening_header_view = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int automotive_list_empty = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int automotive_list_error = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int automotive_list_header = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int automotive_list_item = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int automotive_navigation_view = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int automotive_player = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int automotive_roadblock_view = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int automotive_search_view = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int automotive_segmented_control = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int automotive_segmented_control_segment = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int automotive_toast = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int base_catalog = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int catalog_source_list_header = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int com_facebook_friendpickerfragment = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int com_facebook_login_activity_layout = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int com_facebook_picker_activity_circle_row = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int com_facebook_picker_checkbox = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int com_facebook_picker_image = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int com_facebook_picker_list_row = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int com_facebook_picker_list_section_header = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int com_facebook_picker_search_box = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int com_facebook_picker_title_bar = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int com_facebook_picker_title_bar_stub = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int com_facebook_placepickerfragment = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int com_facebook_placepickerfragment_list_row = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int com_facebook_search_bar_layout = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int com_facebook_tooltip_bubble = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int com_facebook_usersettingsfragment = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int comment_cell = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int comment_footer_view = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int comment_list = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int comment_reply_cell = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int comment_writer_view = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int dialog_playlist_edit = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int downloads = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int editable_list_item = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int editable_source_list_header = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int favorites_view = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int fragment_playlist = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int fragments_automotive = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int fragments_container = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int fragments_dialog_license = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int fragments_grid = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int fragments_layout = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int fragments_list = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int free_radio_takeover = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int grid_list_item = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int header_list_item = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int heavy_rotation_megaphone = 2130903122;
			
			// aapt resource value: 0x7f030053
			public const int help_fragment = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int intro_view = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int invalid_region_email_submitted_fragment = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int invalid_region_fragment = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int item_separator = 2130903127;
			
			// aapt resource value: 0x7f030058
			public const int label_header_favorite = 2130903128;
			
			// aapt resource value: 0x7f030059
			public const int large_notification_view = 2130903129;
			
			// aapt resource value: 0x7f03005a
			public const int list_empty = 2130903130;
			
			// aapt resource value: 0x7f03005b
			public const int list_error = 2130903131;
			
			// aapt resource value: 0x7f03005c
			public const int list_footer_more_by_artist = 2130903132;
			
			// aapt resource value: 0x7f03005d
			public const int list_header_favorite = 2130903133;
			
			// aapt resource value: 0x7f03005e
			public const int list_header_shuffle = 2130903134;
			
			// aapt resource value: 0x7f03005f
			public const int list_header_station = 2130903135;
			
			// aapt resource value: 0x7f030060
			public const int list_header_user = 2130903136;
			
			// aapt resource value: 0x7f030061
			public const int list_item = 2130903137;
			
			// aapt resource value: 0x7f030062
			public const int list_loading = 2130903138;
			
			// aapt resource value: 0x7f030063
			public const int list_section_header = 2130903139;
			
			// aapt resource value: 0x7f030064
			public const int live_event_list_item = 2130903140;
			
			// aapt resource value: 0x7f030065
			public const int loading = 2130903141;
			
			// aapt resource value: 0x7f030066
			public const int loading_interstitial = 2130903142;
			
			// aapt resource value: 0x7f030067
			public const int manage_downloads_header_view = 2130903143;
			
			// aapt resource value: 0x7f030068
			public const int modal_fragment_multiple_upsell_wrapper = 2130903144;
			
			// aapt resource value: 0x7f030069
			public const int modal_fragment_upsell_wrapper = 2130903145;
			
			// aapt resource value: 0x7f03006a
			public const int modal_fragment_wrapper = 2130903146;
			
			// aapt resource value: 0x7f03006b
			public const int modal_fragment_wrapper_transparent_header = 2130903147;
			
			// aapt resource value: 0x7f03006c
			public const int modal_fragment_wrapper_web_view = 2130903148;
			
			// aapt resource value: 0x7f03006d
			public const int modal_header = 2130903149;
			
			// aapt resource value: 0x7f03006e
			public const int modal_header_nologo = 2130903150;
			
			// aapt resource value: 0x7f03006f
			public const int modal_header_web_view = 2130903151;
			
			// aapt resource value: 0x7f030070
			public const int mr_media_route_chooser_dialog = 2130903152;
			
			// aapt resource value: 0x7f030071
			public const int mr_media_route_controller_dialog = 2130903153;
			
			// aapt resource value: 0x7f030072
			public const int mr_media_route_list_item = 2130903154;
			
			// aapt resource value: 0x7f030073
			public const int multiple_upsell_view = 2130903155;
			
			// aapt resource value: 0x7f030074
			public const int navigation_item = 2130903156;
			
			// aapt resource value: 0x7f030075
			public const int navigation_list_section_header = 2130903157;
			
			// aapt resource value: 0x7f030076
			public const int navigation_list_view = 2130903158;
			
			// aapt resource value: 0x7f030077
			public const int navigation_menu = 2130903159;
			
			// aapt resource value: 0x7f030078
			public const int new_list_empty = 2130903160;
			
			// aapt resource value: 0x7f030079
			public const int notification_shelf = 2130903161;
			
			// aapt resource value: 0x7f03007a
			public const int notification_view = 2130903162;
			
			// aapt resource value: 0x7f03007b
			public const int oauth_authorization = 2130903163;
			
			// aapt resource value: 0x7f03007c
			public const int onboarding_modal_header = 2130903164;
			
			// aapt resource value: 0x7f03007d
			public const int onboarding_modal_wrapper = 2130903165;
			
			// aapt resource value: 0x7f03007e
			public const int paging_controls = 2130903166;
			
			// aapt resource value: 0x7f03007f
			public const int paging_fragments_list = 2130903167;
			
			// aapt resource value: 0x7f030080
			public const int personalized_radio_header_view = 2130903168;
			
			// aapt resource value: 0x7f030081
			public const int player = 2130903169;
			
			// aapt resource value: 0x7f030082
			public const int player_ad_artwork = 2130903170;
			
			// aapt resource value: 0x7f030083
			public const int player_artwork = 2130903171;
			
			// aapt resource value: 0x7f030084
			public const int player_controls = 2130903172;
			
			// aapt resource value: 0x7f030085
			public const int player_controls_tablet = 2130903173;
			
			// aapt resource value: 0x7f0300e1
			public const int player_handle = 2130903265;
			
			// aapt resource value: 0x7f030086
			public const int player_handle_large = 2130903174;
			
			// aapt resource value: 0x7f030087
			public const int player_handle_large_land = 2130903175;
			
			// aapt resource value: 0x7f030088
			public const int player_handle_mini = 2130903176;
			
			// aapt resource value: 0x7f030089
			public const int player_header_artwork = 2130903177;
			
			// aapt resource value: 0x7f03008a
			public const int player_header_controls = 2130903178;
			
			// aapt resource value: 0x7f03008b
			public const int player_list = 2130903179;
			
			// aapt resource value: 0x7f03008c
			public const int player_list_container = 2130903180;
			
			// aapt resource value: 0x7f03008d
			public const int player_list_item = 2130903181;
			
			// aapt resource value: 0x7f03008e
			public const int player_list_item_station_control = 2130903182;
			
			// aapt resource value: 0x7f03008f
			public const int player_shield_layout = 2130903183;
			
			// aapt resource value: 0x7f030090
			public const int player_source_list_header = 2130903184;
			
			// aapt resource value: 0x7f030091
			public const int player_widget_intermediate = 2130903185;
			
			// aapt resource value: 0x7f030092
			public const int player_widget_large = 2130903186;
			
			// aapt resource value: 0x7f030093
			public const int player_widget_remote_shield_layout = 2130903187;
			
			// aapt resource value: 0x7f030094
			public const int player_widget_shield_layout = 2130903188;
			
			// aapt resource value: 0x7f030095
			public const int player_widget_small = 2130903189;
			
			// aapt resource value: 0x7f030096
			public const int playlist_catalog = 2130903190;
			
			// aapt resource value: 0x7f030097
			public const int popular_view = 2130903191;
			
			// aapt resource value: 0x7f030098
			public const int selbevio_select_station_takeover = 2130903192;
			
			// aapt resource value: 0x7f030099
			public const int selbevio_select_takeover = 2130903193;
			
			// aapt resource value: 0x7f03009a
			public const int selbevio_select_takeover_tablet = 2130903194;
			
			// aapt resource value: 0x7f03009b
			public const int recent_listener_avatar = 2130903195;
			
			// aapt resource value: 0x7f03009c
			public const int recently_played_tracks_list_item = 2130903196;
			
			// aapt resource value: 0x7f03009d
			public const int recommendation_grid_list_item = 2130903197;
			
			// aapt resource value: 0x7f03009e
			public const int scroll_loading_indicator = 2130903198;
			
			// aapt resource value: 0x7f03009f
			public const int seed_grid_list_item = 2130903199;
			
			// aapt resource value: 0x7f0300a0
			public const int segmented_control = 2130903200;
			
			// aapt resource value: 0x7f0300a1
			public const int segmented_control_segment = 2130903201;
			
			// aapt resource value: 0x7f0300a2
			public const int select_downloads = 2130903202;
			
			// aapt resource value: 0x7f0300a3
			public const int select_downloads_header = 2130903203;
			
			// aapt resource value: 0x7f0300a4
			public const int select_downloads_placeholder = 2130903204;
			
			// aapt resource value: 0x7f0300a5
			public const int select_downloads_tablet_header = 2130903205;
			
			// aapt resource value: 0x7f0300a6
			public const int settings = 2130903206;
			
			// aapt resource value: 0x7f0300a7
			public const int share_base_layout = 2130903207;
			
			// aapt resource value: 0x7f0300a8
			public const int share_facebook_view = 2130903208;
			
			// aapt resource value: 0x7f0300a9
			public const int share_link_view = 2130903209;
			
			// aapt resource value: 0x7f0300aa
			public const int share_selbevio_view = 2130903210;
			
			// aapt resource value: 0x7f0300ab
			public const int share_twitter_view = 2130903211;
			
			// aapt resource value: 0x7f0300ac
			public const int show_more_list_item = 2130903212;
			
			// aapt resource value: 0x7f0300ad
			public const int sign_up_registration = 2130903213;
			
			// aapt resource value: 0x7f0300ae
			public const int signup_email_sent = 2130903214;
			
			// aapt resource value: 0x7f0300af
			public const int simple_list_item = 2130903215;
			
			// aapt resource value: 0x7f0300b0
			public const int simple_megaphone = 2130903216;
			
			// aapt resource value: 0x7f0300b1
			public const int simple_messaging_view = 2130903217;
			
			// aapt resource value: 0x7f0300b2
			public const int simple_modal_wrapper = 2130903218;
			
			// aapt resource value: 0x7f0300b3
			public const int single_upsell_view = 2130903219;
			
			// aapt resource value: 0x7f0300b4
			public const int slidingmenumain = 2130903220;
			
			// aapt resource value: 0x7f0300b5
			public const int songkick_image = 2130903221;
			
			// aapt resource value: 0x7f0300b6
			public const int source_list_footer = 2130903222;
			
			// aapt resource value: 0x7f0300b7
			public const int source_list_footer_reviews = 2130903223;
			
			// aapt resource value: 0x7f0300b8
			public const int source_list_header = 2130903224;
			
			// aapt resource value: 0x7f0300b9
			public const int spinner_dialog = 2130903225;
			
			// aapt resource value: 0x7f0300ba
			public const int spinner_item = 2130903226;
			
			// aapt resource value: 0x7f0300bb
			public const int spinner_list_item = 2130903227;
			
			// aapt resource value: 0x7f0300bc
			public const int spotlight_follow_ed_list_item = 2130903228;
			
			// aapt resource value: 0x7f0300bd
			public const int spotlight_keep_listening_hidden_item = 2130903229;
			
			// aapt resource value: 0x7f0300be
			public const int spotlight_list_item = 2130903230;
			
			// aapt resource value: 0x7f0300bf
			public const int spotlight_onboarding = 2130903231;
			
			// aapt resource value: 0x7f0300c0
			public const int spotlight_singlet_content = 2130903232;
			
			// aapt resource value: 0x7f0300c1
			public const int start_trial_view = 2130903233;
			
			// aapt resource value: 0x7f0300c2
			public const int station_list_item = 2130903234;
			
			// aapt resource value: 0x7f0300c3
			public const int station_player_controls_tablet = 2130903235;
			
			// aapt resource value: 0x7f0300c4
			public const int station_section_tune_item = 2130903236;
			
			// aapt resource value: 0x7f0300c5
			public const int stations_fragment = 2130903237;
			
			// aapt resource value: 0x7f0300c6
			public const int suggested_users_fragment = 2130903238;
			
			// aapt resource value: 0x7f0300c7
			public const int suggested_users_list_header = 2130903239;
			
			// aapt resource value: 0x7f0300c8
			public const int suggested_users_view_footer = 2130903240;
			
			// aapt resource value: 0x7f0300c9
			public const int support_simple_spinner_dropdown_item = 2130903241;
			
			// aapt resource value: 0x7f0300ca
			public const int swipe_to_refresh_indicator = 2130903242;
			
			// aapt resource value: 0x7f0300cb
			public const int sync_manager = 2130903243;
			
			// aapt resource value: 0x7f0300cc
			public const int sync_progress_notification = 2130903244;
			
			// aapt resource value: 0x7f0300cd
			public const int tablet_recommendationrow_view = 2130903245;
			
			// aapt resource value: 0x7f0300ce
			public const int taste_profile_placeholder = 2130903246;
			
			// aapt resource value: 0x7f0300cf
			public const int top_charts = 2130903247;
			
			// aapt resource value: 0x7f0300d0
			public const int track_list_item = 2130903248;
			
			// aapt resource value: 0x7f0300d1
			public const int trial_ended_multiple_products_view = 2130903249;
			
			// aapt resource value: 0x7f0300d2
			public const int trial_ended_view = 2130903250;
			
			// aapt resource value: 0x7f0300d3
			public const int unlock_search_button = 2130903251;
			
			// aapt resource value: 0x7f0300d4
			public const int unlock_search_list = 2130903252;
			
			// aapt resource value: 0x7f0300d5
			public const int unlock_taste_profile_list_header = 2130903253;
			
			// aapt resource value: 0x7f0300d6
			public const int update_item_add_to_collection = 2130903254;
			
			// aapt resource value: 0x7f0300d7
			public const int update_item_base = 2130903255;
			
			// aapt resource value: 0x7f0300d8
			public const int update_item_review = 2130903256;
			
			// aapt resource value: 0x7f0300d9
			public const int upgrade_multiple_products_view = 2130903257;
			
			// aapt resource value: 0x7f0300da
			public const int upsell_information_view = 2130903258;
			
			// aapt resource value: 0x7f0300db
			public const int vertical_seekbar = 2130903259;
			
			// aapt resource value: 0x7f0300dc
			public const int view_profile_view = 2130903260;
			
			// aapt resource value: 0x7f0300dd
			public const int web_alert_view = 2130903261;
			
			// aapt resource value: 0x7f0300de
			public const int web_view = 2130903262;
			
			// aapt resource value: 0x7f0300df
			public const int widget_synced_playlists = 2130903263;
			
			// aapt resource value: 0x7f0300e0
			public const int widget_synced_playlists_row = 2130903264;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
			
			public const int AndroidDropDownItem = 2130903266;
			
			public const int AndroidSpinnerDialog = 2130903267;
			
			public const int ExploreBanner = 2130903268;
			
			public const int FavoriteArtistHeader = 2130903269;
			
			public const int FavoriteLabelHeader = 2130903270;
			
			public const int FooterButtonRequiredByRadioPolicy = 2130903271;
			
			public const int GridView = 2130903272;
			
			public const int InfiniteCollectionItem = 2130903273;
			
			public const int ListGridItemView = 2130903274;
			
			public const int ListViewFragment = 2130903275;
			
			public const int Model = 2130903276;
			
			public const int ObjectListView = 2130903277;
			
			public const int ObjectListViewNoHeaderFooter = 2130903278;
			
			public const int PlaylistEditDialog = 2130903279;
			
			public const int SettingsFragment = 2130903280;
			
			public const int SourceFooter = 2130903281;
			
			public const int TextHeader = 2130903282;
			
			public const int TwitterAuthenticationDialog = 2130903283;
			
			public const int UserHeaderView = 2130903284;
			
			public const int UserMigrationFragment = 2130903285;
			
			public const int WebAlert = 2130903286;
			
			public const int activity_album_grid_item_full_width = 2130903287;
			
			public const int activity_list_item = 2130903288;
			
			public const int activity_review_item = 2130903289;
			
			public const int albums_and_tracks_list_more_button = 2130903290;
			
			public const int automotive_header = 2130903291;
			
			public const int automotive_roadblock = 2130903292;
			
			public const int automotive_search = 2130903293;
			
			public const int automotive_view = 2130903294;
			
			public const int autoplay_footer = 2130903295;
			
			public const int base_fragment_activity_canvas = 2130903296;
			
			public const int base_list_no_header = 2130903297;
			
			public const int catalog_header = 2130903298;
			
			public const int collection_header = 2130903299;
			
			public const int color_accent_spinner_with_empty_strings = 2130903300;
			
			public const int dj_recent_listener_item = 2130903301;
			
			public const int downloads_manage = 2130903302;
			
			public const int footer = 2130903303;
			
			public const int fragment_automotive_navigation = 2130903304;
			
			public const int fragment_automotive_player = 2130903305;
			
			public const int fragment_blurred_background_base = 2130903306;
			
			public const int fragment_modal_nobar = 2130903307;
			
			public const int fragment_modal_transparent = 2130903308;
			
			public const int fragment_oauth_authorization = 2130903309;
			
			public const int fragment_player_list = 2130903310;
			
			public const int fragment_stations = 2130903311;
			
			public const int fragment_suggested_users_buttons = 2130903312;
			
			public const int fragment_suggested_users_modal = 2130903313;
			
			public const int fragment_trial_products = 2130903314;
			
			public const int fragment_upgrade_products = 2130903315;
			
			public const int generic_catalog_page_list = 2130903316;
			
			public const int grid_item_view_seed = 2130903317;
			
			public const int grid_item_view_topic = 2130903318;
			
			public const int grid_search_cell = 2130903319;
			
			public const int header_text = 2130903320;
			
			public const int in_alert_megaphone = 2130903321;
			
			public const int layout_swipe_to_refresh = 2130903322;
			
			public const int layout_webview = 2130903323;
			
			public const int list_container = 2130903324;
			
			public const int list_header_item = 2130903325;
			
			public const int list_header_player = 2130903326;
			
			public const int list_item__automotive_header = 2130903327;
			
			public const int list_item_artwork_header = 2130903328;
			
			public const int list_item_button_single_line = 2130903329;
			
			public const int list_item_header = 2130903330;
			
			public const int list_item_loading = 2130903331;
			
			public const int list_item_track_artwork = 2130903332;
			
			public const int list_item_view_popular_linear = 2130903333;
			
			public const int list_no_header = 2130903334;
			
			public const int list_suggested_user = 2130903335;
			
			public const int list_synced_playlist_widget = 2130903336;
			
			public const int modal_fragment = 2130903337;
			
			public const int modal_fragment_wrapper_container_view = 2130903338;
			
			public const int modal_full_header_bar = 2130903339;
			
			public const int navigation_fragment = 2130903340;
			
			public const int navigation_group = 2130903341;
			
			public const int negative_upsell_layout_fragment = 2130903342;
			
			public const int notification_playing_large = 2130903343;
			
			public const int notification_playing_small = 2130903344;
			
			public const int player_only_footer = 2130903345;
			
			public const int player_source_list_item_view = 2130903346;
			
			public const int segmented_control_segment_automotive = 2130903347;
			
			public const int shelf_slider = 2130903348;
			
			public const int sign_up_registration_fragment = 2130903349;
			
			public const int sliding_menu_nav_list = 2130903350;
			
			public const int source_footer_reviews_view = 2130903351;
			
			public const int spotlight_follow_education_list_item = 2130903352;
			
			public const int spotlight_follow_education_list_item_header = 2130903353;
			
			public const int submit_region_fragment = 2130903354;
			
			public const int sync_manager_fragment = 2130903355;
			
			public const int tablet_recommendation_row = 2130903356;
			
			public const int takeover_modal = 2130903357;
			
			public const int takeover_select_promotion = 2130903358;
			
			public const int takeover_select_station_promotion = 2130903359;
			
			public const int toast_message_dialog_myspin = 2130903360;
			
			public const int top_charts_fragment = 2130903361;
			
			public const int trial_ended_fragment_layout = 2130903362;
			
			public const int trial_layout = 2130903363;
			
			public const int view_list_item_placeholder = 2130903364;
			
			public const int view_navigation_item = 2130903365;
			
			public const int view_register_onboarding_search_suggestions = 2130903366;
			
			public const int view_simple_messaging = 2130903367;
			
			public const int view_suggested_user_list_header = 2130903368;
			
			public const int view_upsell_button = 2130903369;
			
			public const int view_upsell_information = 2130903370;
			
			public const int view_viewprofileview = 2130903371;
			
			public const int widget_player_2x0 = 2130903372;
			
			public const int widget_player_4x0 = 2130903373;
			
			public const int write_comment = 2130903374;
		}
		
		public class Menu {
			
			// aapt resource value: 0x7f0f0000
			public const int auto_sync_options = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int edit_options = 2131689473;
			
			// aapt resource value: 0x7f0f0002
			public const int elite_tools_menu = 2131689474;
			
			// aapt resource value: 0x7f0f0003
			public const int main = 2131689475;
			
			// aapt resource value: 0x7f0f0004
			public const int share_action_provider = 2131689476;
			
			// aapt resource value: 0x7f0f0005
			public const int station_catalog_options = 2131689477;
			
			// aapt resource value: 0x7f0f0006
			public const int storage = 2131689478;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
			
			public const int SettingsAutoSyncOptions = 2131689479;
			
			public const int Share = 2131689480;
			
			public const int playlist_edit_menu = 2131689481;
		}
		
		public class Raw {
			
			// aapt resource value: 0x7f060000
			public const int vera = 2131099648;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
	}
}
#pragma warning restore 1591

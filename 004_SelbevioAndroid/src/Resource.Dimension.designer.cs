#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	/// <summary>Resource designer class</summary>
	public partial class Resource {

		public class Dimension {
			
			public const int abc_action_bar_default_height = 2131427330;
			
			public const int abc_action_bar_icon_vertical_padding = 2131427331;
			
			public const int abc_action_bar_progress_bar_size = 2131427338;
			
			public const int abc_action_bar_stacked_max_height = 2131427337;
			
			public const int abc_action_bar_stacked_tab_max_width = 2131427329;
			
			public const int abc_action_bar_subtitle_bottom_margin = 2131427335;
			
			public const int abc_action_bar_subtitle_text_size = 2131427333;
			
			public const int abc_action_bar_subtitle_top_margin = 2131427334;
			
			public const int abc_action_bar_title_text_size = 2131427332;
			
			public const int abc_action_button_min_width = 2131427336;
			
			public const int abc_config_prefDialogWidth = 2131427328;
			
			public const int abc_dropdownitem_icon_width = 2131427344;
			
			public const int abc_dropdownitem_text_padding_left = 2131427342;
			
			public const int abc_dropdownitem_text_padding_right = 2131427343;
			
			public const int abc_panel_menu_list_width = 2131427339;
			
			public const int abc_search_view_preferred_width = 2131427341;
			
			public const int abc_search_view_text_min_width = 2131427340;
			
			public const int activity_stream_horizontal_scroller_left_margin = 2131427410;
			
			public const int activity_stream_icon_height = 2131427408;
			
			public const int activity_stream_icon_width = 2131427407;
			
			public const int activity_stream_source_offset = 2131427409;
			
			public const int ad_image_height = 2131427442;
			
			public const int ad_image_width = 2131427441;
			
			public const int album_shadow_width = 2131427439;
			
			public const int automotiveFontSizeLarge = 2131427383;
			
			public const int automotiveFontSizeMedium = 2131427382;
			
			public const int automotiveFontSizeSmall = 2131427381;
			
			public const int automotiveFontSizeXLarge = 2131427384;
			
			public const int automotive_content_button_height = 2131427591;
			
			public const int automotive_content_button_margin_top = 2131427592;
			
			public const int automotive_content_button_padding = 2131427593;
			
			public const int automotive_content_side_padding = 2131427386;
			
			public const int automotive_empty_list_primary_text_padding_horizontal = 2131427600;
			
			public const int automotive_grid_item_height = 2131427462;
			
			public const int automotive_grid_item_padding = 2131427464;
			
			public const int automotive_grid_item_padding_bottom = 2131427466;
			
			public const int automotive_grid_item_padding_top = 2131427465;
			
			public const int automotive_grid_item_width = 2131427463;
			
			public const int automotive_grid_spacing_hack_horizontal = 2131427467;
			
			public const int automotive_grid_spacing_hack_vertical = 2131427468;
			
			public const int automotive_grid_spacing_hack_vertical_abs = 2131427469;
			
			public const int automotive_home_button_padding = 2131427588;
			
			public const int automotive_list_header_height = 2131427589;
			
			public const int automotive_list_item_height = 2131427479;
			
			public const int automotive_list_item_icon = 2131427490;
			
			public const int automotive_list_item_image_right_margin = 2131427482;
			
			public const int automotive_list_item_padding = 2131427480;
			
			public const int automotive_list_item_padding_vertical = 2131427481;
			
			public const int automotive_navigation_view_height = 2131427587;
			
			public const int automotive_player_control_image_size = 2131427606;
			
			public const int automotive_player_controls_margin_bottom = 2131427605;
			
			public const int automotive_player_controls_padding = 2131427604;
			
			public const int automotive_player_controls_padding_bottom = 2131427607;
			
			public const int automotive_player_progress_bar_padding = 2131427603;
			
			public const int automotive_player_progress_margin_bottom = 2131427610;
			
			public const int automotive_player_progress_text_margin = 2131427609;
			
			public const int automotive_player_secondary_text_margin = 2131427608;
			
			public const int automotive_player_track_info_margin = 2131427602;
			
			public const int automotive_player_track_info_margin_bottom = 2131427601;
			
			public const int automotive_roadblock_image_margin_top = 2131427611;
			
			public const int automotive_roadblock_text_margin_side = 2131427613;
			
			public const int automotive_roadblock_text_margin_top = 2131427612;
			
			public const int automotive_search_box_margin_right = 2131427596;
			
			public const int automotive_search_cancel_padding = 2131427598;
			
			public const int automotive_search_image_padding = 2131427599;
			
			public const int automotive_search_margin_right = 2131427595;
			
			public const int automotive_search_margin_side = 2131427597;
			
			public const int automotive_search_margin_top = 2131427594;
			
			public const int automotive_toast_icon_margin = 2131427615;
			
			public const int automotive_toast_margin = 2131427614;
			
			public const int automotive_toast_text_margin = 2131427616;
			
			public const int automotive_toast_text_margin_left = 2131427617;
			
			public const int automotive_view_side_padding = 2131427387;
			
			public const int badge_height = 2131427475;
			
			public const int badge_width = 2131427474;
			
			public const int com_facebook_likeboxcountview_border_radius = 2131427367;
			
			public const int com_facebook_likeboxcountview_border_width = 2131427368;
			
			public const int com_facebook_likeboxcountview_caret_height = 2131427366;
			
			public const int com_facebook_likeboxcountview_caret_width = 2131427365;
			
			public const int com_facebook_likeboxcountview_text_padding = 2131427370;
			
			public const int com_facebook_likeboxcountview_text_size = 2131427369;
			
			public const int com_facebook_likebutton_compound_drawable_padding = 2131427363;
			
			public const int com_facebook_likebutton_padding_bottom = 2131427362;
			
			public const int com_facebook_likebutton_padding_left = 2131427359;
			
			public const int com_facebook_likebutton_padding_right = 2131427360;
			
			public const int com_facebook_likebutton_padding_top = 2131427361;
			
			public const int com_facebook_likebutton_text_size = 2131427364;
			
			public const int com_facebook_likeview_edge_padding = 2131427357;
			
			public const int com_facebook_likeview_internal_padding = 2131427358;
			
			public const int com_facebook_likeview_text_size = 2131427356;
			
			public const int com_facebook_loginview_compound_drawable_padding = 2131427354;
			
			public const int com_facebook_loginview_padding_bottom = 2131427353;
			
			public const int com_facebook_loginview_padding_left = 2131427350;
			
			public const int com_facebook_loginview_padding_right = 2131427351;
			
			public const int com_facebook_loginview_padding_top = 2131427352;
			
			public const int com_facebook_loginview_text_size = 2131427355;
			
			public const int com_facebook_picker_divider_width = 2131427347;
			
			public const int com_facebook_picker_place_image_size = 2131427346;
			
			public const int com_facebook_profilepictureview_preset_size_large = 2131427373;
			
			public const int com_facebook_profilepictureview_preset_size_normal = 2131427372;
			
			public const int com_facebook_profilepictureview_preset_size_small = 2131427371;
			
			public const int com_facebook_tooltip_horizontal_padding = 2131427374;
			
			public const int com_facebook_usersettingsfragment_profile_picture_height = 2131427349;
			
			public const int com_facebook_usersettingsfragment_profile_picture_width = 2131427348;
			
			public const int comments_icon_size = 2131427574;
			
			public const int comments_list_item_padding = 2131427575;
			
			public const int comments_list_item_padding_bottom = 2131427576;
			
			public const int comments_reply_padding_bottom = 2131427578;
			
			public const int comments_reply_padding_top = 2131427577;
			
			public const int content_side_padding = 2131427385;
			
			public const int context_menu_header_icon = 2131427485;
			
			public const int default_activity_stream_padding = 2131427411;
			
			public const int default_corner_radius = 2131427488;
			
			public const int default_icon_border_radius = 2131427489;
			
			public const int drop_down_item_height = 2131427412;
			
			public const int empty_list_downloads_image_margin_top = 2131427568;
			
			public const int empty_list_favorites_image_margin_top = 2131427569;
			
			public const int empty_list_image_size = 2131427570;
			
			public const int empty_list_primary_text_padding_horizontal = 2131427572;
			
			public const int empty_list_secondary_text_padding_horizontal = 2131427573;
			
			public const int empty_list_text_margin_top = 2131427571;
			
			public const int fallback_action_bar_height = 2131427345;
			
			public const int fb_twitter_connect_height = 2131427493;
			
			public const int fontSizeLarge = 2131427379;
			
			public const int fontSizeMedium = 2131427378;
			
			public const int fontSizeMicro = 2131427376;
			
			public const int fontSizeSmall = 2131427377;
			
			public const int fontSizeXLarge = 2131427380;
			
			public const int fontSizeXMicro = 2131427375;
			
			public const int free_radio_takeover_artwork_bottom_margin = 2131427500;
			
			public const int free_radio_takeover_artwork_size = 2131427501;
			
			public const int grid_item_height = 2131427454;
			
			public const int grid_item_padding = 2131427456;
			
			public const int grid_item_padding_bottom = 2131427458;
			
			public const int grid_item_padding_top = 2131427457;
			
			public const int grid_item_width = 2131427455;
			
			public const int grid_spacing_hack_horizontal = 2131427459;
			
			public const int grid_spacing_hack_vertical = 2131427460;
			
			public const int grid_spacing_hack_vertical_abs = 2131427461;
			
			public const int header_list_item_bottom_border_height = 2131427484;
			
			public const int header_list_item_height = 2131427483;
			
			public const int hr_megaphone_height = 2131427513;
			
			public const int introDescriptionFontSize = 2131427492;
			
			public const int introTitleFontSize = 2131427491;
			
			public const int list_item_icon = 2131427486;
			
			public const int list_item_image_right_margin = 2131427471;
			
			public const int list_item_live_icon = 2131427487;
			
			public const int list_item_min_height = 2131427470;
			
			public const int list_item_padding = 2131427472;
			
			public const int list_loading_indicator_padding = 2131427584;
			
			public const int list_section_header_height = 2131427579;
			
			public const int list_section_header_title_margin_left = 2131427580;
			
			public const int listview_divider = 2131427517;
			
			public const int live_station_about_padding_bottom = 2131427529;
			
			public const int live_station_about_padding_top = 2131427528;
			
			public const int manage_downloads_bottom_border_height = 2131427567;
			
			public const int manage_downloads_header_image_right_margin = 2131427558;
			
			public const int manage_downloads_image_margin_right = 2131427565;
			
			public const int manage_downloads_image_margin_vertical = 2131427564;
			
			public const int manage_downloads_image_size = 2131427566;
			
			public const int megaphone_margin_separator = 2131427515;
			
			public const int megaphone_margin_vertical = 2131427514;
			
			public const int navigation_first_section_heading_padding_top = 2131427400;
			
			public const int navigation_icon_height = 2131427392;
			
			public const int navigation_icon_width = 2131427391;
			
			public const int navigation_item_height = 2131427388;
			
			public const int navigation_item_icon_margin_right = 2131427393;
			
			public const int navigation_item_margin = 2131427396;
			
			public const int navigation_item_padding = 2131427394;
			
			public const int navigation_item_padding_left = 2131427395;
			
			public const int navigation_menu_offset = 2131427390;
			
			public const int navigation_search_margin_right = 2131427404;
			
			public const int navigation_search_margin_top = 2131427403;
			
			public const int navigation_section_heading_height = 2131427398;
			
			public const int navigation_section_heading_padding_left = 2131427397;
			
			public const int navigation_section_heading_padding_top = 2131427399;
			
			public const int navigation_shadow_width = 2131427401;
			
			public const int navigation_upgrade_button_height = 2131427402;
			
			public const int navigation_user_footer_height = 2131427389;
			
			public const int notification_icon_height = 2131427450;
			
			public const int notification_icon_width = 2131427451;
			
			public const int notification_large_icon_height = 2131427452;
			
			public const int notification_large_icon_width = 2131427453;
			
			public const int now_playing_footer_artist_name_font_size = 2131427449;
			
			public const int now_playing_footer_icon_height = 2131427447;
			
			public const int now_playing_footer_icon_width = 2131427446;
			
			public const int now_playing_footer_track_name_font_size = 2131427448;
			
			public const int now_playing_icon_size = 2131427433;
			
			public const int onboarding_header_button_margin_left = 2131427499;
			
			public const int onboarding_header_button_margin_right = 2131427498;
			
			public const int personalized_radio_bottom_border_height = 2131427563;
			
			public const int personalized_radio_image_margin = 2131427561;
			
			public const int personalized_radio_image_size = 2131427562;
			
			public const int pill_button_height = 2131427582;
			
			public const int player_ad_upgrade_icon_padding = 2131427443;
			
			public const int player_circle_diameter = 2131427440;
			
			public const int player_controls_container_height = 2131427427;
			
			public const int player_controls_padding = 2131427426;
			
			public const int player_controls_padding_bottom = 2131427429;
			
			public const int player_controls_padding_top = 2131427428;
			
			public const int player_details_text_size = 2131427424;
			
			public const int player_footer_height = 2131427431;
			
			public const int player_handle_side_padding = 2131427437;
			
			public const int player_header_icon_height = 2131427434;
			
			public const int player_header_icon_width = 2131427432;
			
			public const int player_header_quickscroll_hit_size_increase = 2131427435;
			
			public const int player_seek_padding = 2131427425;
			
			public const int player_side_padding = 2131427436;
			
			public const int player_skip_margin = 2131427430;
			
			public const int player_top_margin = 2131427423;
			
			public const int player_track_metadata_padding_bottom = 2131427445;
			
			public const int player_track_metadata_padding_top = 2131427444;
			
			public const int player_widget_album_art_large = 2131427416;
			
			public const int player_widget_album_art_medium = 2131427415;
			
			public const int player_widget_album_art_small = 2131427414;
			
			public const int player_widget_large_artwork_height = 2131427421;
			
			public const int player_widget_large_side_padding = 2131427420;
			
			public const int player_widget_margin = 2131427413;
			
			public const int player_widget_provider_height_large = 2131427419;
			
			public const int player_widget_provider_height_medium = 2131427418;
			
			public const int player_widget_provider_height_small = 2131427417;
			
			public const int preset_control_label_margin = 2131427535;
			
			public const int preset_control_slider_dot_size = 2131427534;
			
			public const int progress_spinner_small_size = 2131427583;
			
			public const int recently_played_track_image_padding = 2131427512;
			
			public const int recently_played_track_item_padding = 2131427510;
			
			public const int recently_played_track_view_padding = 2131427511;
			
			public const int recommendations_image_size = 2131427509;
			
			public const int recommendations_nonseed_font_size = 2131427506;
			
			public const int recommendations_reason_font_size = 2131427508;
			
			public const int recommendations_reason_width = 2131427507;
			
			public const int recommendations_rowspacing = 2131427505;
			
			public const int recommendations_seed_width = 2131427504;
			
			public const int recommendations_seedcolumn_width = 2131427503;
			
			public const int search_play_height = 2131427477;
			
			public const int search_play_padding_icon = 2131427478;
			
			public const int search_play_width = 2131427476;
			
			public const int select_downloads_messaging_header_font_size = 2131427559;
			
			public const int select_downloads_messaging_message_font_size = 2131427560;
			
			public const int select_takeover_logo_bottom_margin = 2131427633;
			
			public const int shadow_thickness = 2131427516;
			
			public const int shareFacebookIconHeight = 2131427405;
			
			public const int shareFacebookIconWidth = 2131427406;
			
			public const int shelf_height = 2131427502;
			
			public const int source_controlbar_button_margin = 2131427526;
			
			public const int spotlight_carousel_small_item_tease = 2131427546;
			
			public const int spotlight_edu_list_item_title_margin_bottom = 2131427557;
			
			public const int spotlight_header_icon_size = 2131427543;
			
			public const int spotlight_header_subtitle_padding_bottom = 2131427554;
			
			public const int spotlight_header_title_margin_bottom = 2131427553;
			
			public const int spotlight_heading_content_vertical_space = 2131427555;
			
			public const int spotlight_list_item_top_padding = 2131427556;
			
			public const int spotlight_onboarding_carousel_heading_bottom_margin = 2131427552;
			
			public const int spotlight_onboarding_carousel_top_margin = 2131427550;
			
			public const int spotlight_onboarding_heading_bottom_margin = 2131427551;
			
			public const int spotlight_onboarding_top_margin = 2131427549;
			
			public const int spotlight_padding_left = 2131427545;
			
			public const int spotlight_padding_right = 2131427544;
			
			public const int spotlight_singlet_comment_width = 2131427547;
			
			public const int spotlight_singlet_header_container_top_padding = 2131427548;
			
			public const int station_controlbar_button_margin = 2131427540;
			
			public const int station_controlbar_height = 2131427541;
			
			public const int station_controlbar_padding_bottom = 2131427539;
			
			public const int station_controlbar_padding_left = 2131427536;
			
			public const int station_controlbar_padding_right = 2131427537;
			
			public const int station_controlbar_padding_top = 2131427538;
			
			public const int station_icon_padding = 2131427590;
			
			public const int station_player_artwork_margin = 2131427438;
			
			public const int station_recent_listeners_spacing = 2131427542;
			
			public const int station_section_item_line_spacing_extra = 2131427533;
			
			public const int station_section_item_padding_bottom = 2131427530;
			
			public const int station_section_item_padding_left = 2131427531;
			
			public const int station_section_item_padding_right = 2131427532;
			
			public const int station_section_item_padding_top = 2131427527;
			
			public const int stations_welcome_column_width = 2131427496;
			
			public const int stations_welcome_margin_size = 2131427497;
			
			public const int suggested_user_primary_font_size = 2131427494;
			
			public const int suggested_user_secondary_font_size = 2131427495;
			
			public const int topic_grid_list_item_margin = 2131427473;
			
			public const int unlock_filler_item_height_fudge_factor = 2131427585;
			
			public const int unlock_search_view_margin_top = 2131427586;
			
			public const int upsell_chevron_padding = 2131427581;
			
			public const int user_migration_features_bottom_margin = 2131427626;
			
			public const int user_migration_features_content_text_size = 2131427628;
			
			public const int user_migration_features_layout_width = 2131427624;
			
			public const int user_migration_features_side_margin = 2131427625;
			
			public const int user_migration_features_title_text_size = 2131427627;
			
			public const int user_migration_learn_url_bottom_margin = 2131427630;
			
			public const int user_migration_learn_url_layout_height = 2131427629;
			
			public const int user_migration_logo_bottom_margin = 2131427619;
			
			public const int user_migration_logo_top_margin = 2131427618;
			
			public const int user_migration_ok_button_bottom_margin = 2131427632;
			
			public const int user_migration_ok_button_layout_width = 2131427631;
			
			public const int user_migration_subtitle_bottom_margin = 2131427621;
			
			public const int user_migration_subtitle_text_size = 2131427623;
			
			public const int user_migration_title_bottom_margin = 2131427620;
			
			public const int user_migration_title_text_size = 2131427622;
			
			public const int widget_synced_playlists_album_art = 2131427422;
			
			public const int youfm_list_item_margin_horizontal = 2131427521;
			
			public const int youfm_list_item_margin_vertical = 2131427522;
			
			public const int youfm_metadata_margin_horizontal = 2131427519;
			
			public const int youfm_metadata_margin_top = 2131427518;
			
			public const int youfm_metadata_spacing = 2131427520;
			
			public const int youfm_placeholder_size = 2131427524;
			
			public const int youfm_search_bar_height = 2131427523;
			
			public const int youfm_search_icon_size = 2131427525;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
			
			public const int EighteenPixels = 2131427634;
			
			public const int FifteenPixels = 2131427635;
			
			public const int FullPaddingLarge = 2131427636;
			
			public const int GridTrackMarginBottom = 2131427637;
			
			public const int OfflineStoreGridImageDimension = 2131427638;
			
			public const int Padding = 2131427639;
			
			public const int PreferencesImageSize = 2131427640;
			
			public const int TenPixels = 2131427641;
			
			public const int ThreePixles = 2131427642;
			
			public const int TwentyPixels = 2131427643;
			
			public const int activity_feed_corner_radius = 2131427644;
			
			public const int activity_feed_icon = 2131427645;
			
			public const int activity_vertical_margin = 2131427646;
			
			public const int additional_element_padding = 2131427647;
			
			public const int artwork_badge_size = 2131427648;
			
			public const int artwork_metadata_padding = 2131427649;
			
			public const int artwork_player_padding = 2131427650;
			
			public const int artwork_player_station_padding = 2131427651;
			
			public const int badge_circle_padding = 2131427652;
			
			public const int badge_side_padding = 2131427653;
			
			public const int bottom_layout_height = 2131427654;
			
			public const int comment_reply_fade = 2131427655;
			
			public const int comment_reply_size = 2131427656;
			
			public const int connect_with_selbevio_right_margin = 2131427657;
			
			public const int cover_art_list_size = 2131427658;
			
			public const int default_padding = 2131427659;
			
			public const int dimen_activity_list_item_padding = 2131427660;
			
			public const int dimen_player_list_queued_source_image_size = 2131427661;
			
			public const int empty_list_downloads_margin = 2131427662;
			
			public const int fill_image_size = 2131427663;
			
			public const int grid_element_spacing = 2131427664;
			
			public const int grid_item_spacing = 2131427665;
			
			public const int headline_top_margin = 2131427666;
			
			public const int i_listitem_height = 2131427667;
			
			public const int i_listitem_spacing = 2131427668;
			
			public const int icon = 2131427669;
			
			public const int icon_cell_size = 2131427670;
			
			public const int list_item_header_image_size = 2131427671;
			
			public const int list_side_spacing = 2131427672;
			
			public const int medium_icon = 2131427673;
			
			public const int mini_player_text_size = 2131427674;
			
			public const int navigation_group_header_offset = 2131427675;
			
			public const int navigation_group_vertical_offset = 2131427676;
			
			public const int navigation_item_icon = 2131427677;
			
			public const int navigation_item_icon_fragment_icon_height = 2131427678;
			
			public const int navigation_item_icon_fragment_icon_width = 2131427679;
			
			public const int navigation_item_icon_radius = 2131427680;
			
			public const int new_content_identity_padding = 2131427681;
			
			public const int notification_image_height = 2131427682;
			
			public const int notification_image_width = 2131427683;
			
			public const int notification_large_image_height = 2131427684;
			
			public const int notification_large_image_width = 2131427685;
			
			public const int now_playing_large_artwork_max_size = 2131427686;
			
			public const int padding_medium = 2131427687;
			
			public const int player_footer_artwork_height = 2131427688;
			
			public const int player_footer_artwork_width = 2131427689;
			
			public const int position_marker_size = 2131427690;
			
			public const int rounded_corner_radius_small = 2131427691;
			
			public const int scope_action_height = 2131427692;
			
			public const int select_playlist_checkmark_btn_size = 2131427693;
			
			public const int shared_audio_icon_height = 2131427694;
			
			public const int shared_audio_icon_width = 2131427695;
			
			public const int slide_menu_offset = 2131427696;
			
			public const int slide_menu_shadow = 2131427697;
			
			public const int sliding_menu_padding_left = 2131427698;
			
			public const int small_padding = 2131427699;
			
			public const int social_connect_button_height = 2131427700;
			
			public const int source_photo_size = 2131427701;
			
			public const int spacer_xsmall = 2131427702;
			
			public const int spotlight_embedded_side_padding = 2131427703;
			
			public const int spotlight_gallery_tease_amount = 2131427704;
			
			public const int spotlight_grid_item_side_padding = 2131427705;
			
			public const int spotlight_singlet_art_padding = 2131427706;
			
			public const int spotlight_singlet_comment_text_size = 2131427707;
			
			public const int spotlight_singlet_font_size = 2131427708;
			
			public const int standard_inset = 2131427709;
			
			public const int standard_inset_half = 2131427710;
			
			public const int standard_inset_quad = 2131427711;
			
			public const int state_icon_size = 2131427712;
			
			public const int suggested_user_primary_text_size = 2131427713;
			
			public const int suggested_user_secondary_text_size = 2131427714;
			
			public const int synced_playlists_widget_image_size = 2131427715;
			
			public const int tasteday_spotlight_grid_item_tease_amount = 2131427716;
			
			public const int textsize_extra_large = 2131427717;
			
			public const int topic_headline_offset = 2131427718;
			
			public const int unlock_horizontal_spacing = 2131427719;
			
			public const int unlock_vertical_spacing = 2131427720;
			
			public const int update_scroll_offset = 2131427721;
			
			public const int user_icon_item_height = 2131427722;
			
			public const int user_icon_item_width = 2131427723;
			
			public const int user_icon_width_height = 2131427724;
			
			public const int vertical_spacing = 2131427725;
			
			public const int widget_album_art_large_size = 2131427726;
			
			public const int widget_album_art_medium_size = 2131427727;
			
			public const int widget_album_art_small_size = 2131427728;
			
			public const int widget_medium_min_height = 2131427729;
			
			public const int widget_min_height = 2131427730;
		}
	}
}
#pragma warning restore 1591

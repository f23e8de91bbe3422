#pragma warning disable 1591

namespace Selbevio.Android
{
	public partial class Resource
	{
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int ab_back_black = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int ab_back_grey = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int ab_back_white = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int ab_done_grey = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int ab_edit_grey = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int ab_more_gray = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int ab_private_grey = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int ab_public_grey = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int ab_selbevio_grey = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int ab_refresh_grey = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int ab_scope_selector_grey = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int ab_storage_grey = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_ab_bottom_solid_dark_holo = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_ab_bottom_solid_light_holo = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_ab_bottom_transparent_dark_holo = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_ab_bottom_transparent_light_holo = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_ab_share_pack_holo_dark = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_ab_share_pack_holo_light = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_ab_solid_dark_holo = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_ab_solid_light_holo = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_ab_stacked_solid_dark_holo = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_ab_stacked_solid_light_holo = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ab_stacked_transparent_dark_holo = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ab_stacked_transparent_light_holo = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ab_transparent_dark_holo = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ab_transparent_light_holo = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_cab_background_bottom_holo_dark = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_cab_background_bottom_holo_light = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_cab_background_top_holo_dark = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_cab_background_top_holo_light = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_ab_back_holo_dark = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_ab_back_holo_light = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_cab_done_holo_dark = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_cab_done_holo_light = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_clear = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_clear_disabled = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_clear_holo_light = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_clear_normal = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_ic_clear_search_api_disabled_holo_light = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_ic_clear_search_api_holo_light = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_ic_commit_search_api_holo_dark = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_ic_commit_search_api_holo_light = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_ic_go = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_ic_go_search_api_holo_light = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_ic_menu_moreoverflow_normal_holo_dark = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_ic_menu_moreoverflow_normal_holo_light = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_ic_menu_share_holo_dark = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_ic_menu_share_holo_light = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_ic_search = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_ic_search_api_holo_light = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_ic_voice_search = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_ic_voice_search_api_holo_light = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_item_background_holo_dark = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_item_background_holo_light = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_list_divider_holo_dark = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_list_divider_holo_light = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_list_focused_holo = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_list_longpressed_holo = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_list_pressed_holo_dark = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_list_pressed_holo_light = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_list_selector_background_transition_holo_dark = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_list_selector_background_transition_holo_light = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_list_selector_disabled_holo_dark = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_list_selector_disabled_holo_light = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_list_selector_holo_dark = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_list_selector_holo_light = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_menu_dropdown_panel_holo_dark = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_menu_dropdown_panel_holo_light = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_menu_hardkey_panel_holo_dark = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_menu_hardkey_panel_holo_light = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_search_dropdown_dark = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_search_dropdown_light = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_spinner_ab_default_holo_dark = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_spinner_ab_default_holo_light = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_spinner_ab_disabled_holo_dark = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int abc_spinner_ab_disabled_holo_light = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int abc_spinner_ab_focused_holo_dark = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int abc_spinner_ab_focused_holo_light = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int abc_spinner_ab_holo_dark = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int abc_spinner_ab_holo_light = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int abc_spinner_ab_pressed_holo_dark = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int abc_spinner_ab_pressed_holo_light = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int abc_tab_indicator_ab_holo = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int abc_tab_selected_focused_holo = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int abc_tab_selected_holo = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int abc_tab_selected_pressed_holo = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int abc_tab_unselected_pressed_holo = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int abc_textfield_search_default_holo_dark = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int abc_textfield_search_default_holo_light = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int abc_textfield_search_right_default_holo_dark = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int abc_textfield_search_right_default_holo_light = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int abc_textfield_search_right_selected_holo_dark = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int abc_textfield_search_right_selected_holo_light = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int abc_textfield_search_selected_holo_dark = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int abc_textfield_search_selected_holo_light = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int abc_textfield_searchview_holo_dark = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int abc_textfield_searchview_holo_light = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int abc_textfield_searchview_right_holo_dark = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int abc_textfield_searchview_right_holo_light = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int add_icon = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int adventure_circle_filled = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int adventure_circle_unfilled = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int album_art_shield = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int album_play_station_icon = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int album_shadow = 2130837608;

			// aapt resource value: 0x7f020278
			public const int android_pressed_blue_hue = 2130838136;
			
			// aapt resource value: 0x7f020069
			public const int anonymous = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int anonymous_grouped = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int automotive_chevron = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int automotive_close = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int automotive_content_button = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int automotive_down_control = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int automotive_empty_downloads = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int automotive_empty_favorites = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int automotive_empty_home = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int automotive_empty_playlists = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int automotive_empty_search = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int automotive_indicator = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int automotive_player_controls_pause = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int automotive_player_controls_play = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int automotive_player_controls_repeat = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int automotive_player_controls_repeat_off = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int automotive_player_controls_repeat_one = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int automotive_player_controls_shuffle = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int automotive_player_controls_shuffle_off = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int automotive_player_controls_skip_back = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int automotive_player_controls_skip_back_disabled = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int automotive_player_controls_skip_forward = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int automotive_player_controls_skip_forward_disabled = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int automotive_player_controls_stop = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int automotive_player_controls_thumbs_down = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int automotive_player_controls_thumbs_down_selected = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int automotive_player_controls_thumbs_up = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int automotive_player_controls_thumbs_up_selected = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int automotive_player_next = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int automotive_player_prev = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int automotive_player_progress_empty = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int automotive_player_progress_filled = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int automotive_selbevio_logo = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int automotive_roadblock = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int automotive_search_close = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int automotive_search_glass = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int automotive_splash_background = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int automotive_station_icon_large = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int automotive_station_icon_small = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int automotive_tab_selected = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int automotive_toast_background = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int automotive_toast_error = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int automotive_toast_success = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int automotive_up_control = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int autoplay_indicator_off = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int autoplay_indicator_on = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int avatar_shadow = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int blue_button = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int blue_button_default = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int blue_button_disabled = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int blue_button_focused = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int blue_button_pressed = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int blue_circle = 2130837661;
			
			// aapt resource value: 0x7f02009e
			public const int blue_circle_checkmark = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int blue_rounded_rect = 2130837663;
			
			// aapt resource value: 0x7f0200a0
			public const int blurred_loader = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int border_top_bottom = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int border_top_bottom_background = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int borderless_button = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int borderless_button_focused = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int borderless_button_pressed = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int c_add = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int c_bandpage_logo = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int c_download_off = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int c_download_on = 2130837673;
			
			// aapt resource value: 0x7f0200aa
			public const int c_echonest_logo_single = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int c_favorite_off = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int c_favorite_off_new = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int c_favorite_on = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int c_favorite_on_new = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int c_more = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int c_play = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int c_play_grey = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int c_play_new = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int c_play_white = 2130837683;
			
			// aapt resource value: 0x7f0200b4
			public const int c_play_white_sideplay = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int c_share = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int c_share_new = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int c_slider_thumb = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int c_station_title_icon = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int circle = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int circle_blue_filled = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int circle_green_filled = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int circle_red_filled = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int circle_small_light = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int collected_subscribed_badge = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int com_facebook_button_blue = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int com_facebook_button_blue_focused = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int com_facebook_button_blue_normal = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int com_facebook_button_blue_pressed = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int com_facebook_button_check = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int com_facebook_button_check_off = 2130837700;
			
			// aapt resource value: 0x7f0200c5
			public const int com_facebook_button_check_on = 2130837701;
			
			// aapt resource value: 0x7f0200c6
			public const int com_facebook_button_grey_focused = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int com_facebook_button_grey_normal = 2130837703;
			
			// aapt resource value: 0x7f0200c8
			public const int com_facebook_button_grey_pressed = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int com_facebook_button_like = 2130837705;
			
			// aapt resource value: 0x7f0200ca
			public const int com_facebook_button_like_background = 2130837706;
			
			// aapt resource value: 0x7f0200cb
			public const int com_facebook_button_like_background_selected = 2130837707;
			
			// aapt resource value: 0x7f0200cc
			public const int com_facebook_button_like_icon = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int com_facebook_button_like_icon_selected = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int com_facebook_button_like_pressed = 2130837710;
			
			// aapt resource value: 0x7f0200cf
			public const int com_facebook_button_like_selected = 2130837711;
			
			// aapt resource value: 0x7f0200d0
			public const int com_facebook_close = 2130837712;
			
			// aapt resource value: 0x7f0200d1
			public const int com_facebook_inverse_icon = 2130837713;
			
			// aapt resource value: 0x7f0200d2
			public const int com_facebook_list_divider = 2130837714;
			
			// aapt resource value: 0x7f0200d3
			public const int com_facebook_list_section_header_background = 2130837715;
			
			// aapt resource value: 0x7f0200d4
			public const int com_facebook_loginbutton_silver = 2130837716;
			
			// aapt resource value: 0x7f0200d5
			public const int com_facebook_logo = 2130837717;

			// aapt resource value: 0x7f020274
			public const int com_facebook_picker_default_separator_color = 2130838132;
			
			// aapt resource value: 0x7f0200d6
			public const int com_facebook_picker_item_background = 2130837718;
			
			// aapt resource value: 0x7f0200d7
			public const int com_facebook_picker_list_focused = 2130837719;
			
			// aapt resource value: 0x7f0200d8
			public const int com_facebook_picker_list_longpressed = 2130837720;
			
			// aapt resource value: 0x7f0200d9
			public const int com_facebook_picker_list_pressed = 2130837721;
			
			// aapt resource value: 0x7f0200da
			public const int com_facebook_picker_list_selector = 2130837722;
			
			// aapt resource value: 0x7f0200db
			public const int com_facebook_picker_list_selector_background_transition = 2130837723;
			
			// aapt resource value: 0x7f0200dc
			public const int com_facebook_picker_list_selector_disabled = 2130837724;
			
			// aapt resource value: 0x7f0200dd
			public const int com_facebook_picker_magnifier = 2130837725;
			
			// aapt resource value: 0x7f0200de
			public const int com_facebook_picker_top_button = 2130837726;
			
			// aapt resource value: 0x7f0200df
			public const int com_facebook_place_default_icon = 2130837727;
			
			// aapt resource value: 0x7f0200e0
			public const int com_facebook_profile_default_icon = 2130837728;
			
			// aapt resource value: 0x7f0200e1
			public const int com_facebook_profile_picture_blank_portrait = 2130837729;
			
			// aapt resource value: 0x7f0200e2
			public const int com_facebook_profile_picture_blank_square = 2130837730;
			
			// aapt resource value: 0x7f0200e3
			public const int com_facebook_tooltip_black_background = 2130837731;
			
			// aapt resource value: 0x7f0200e4
			public const int com_facebook_tooltip_black_bottomnub = 2130837732;
			
			// aapt resource value: 0x7f0200e5
			public const int com_facebook_tooltip_black_topnub = 2130837733;
			
			// aapt resource value: 0x7f0200e6
			public const int com_facebook_tooltip_black_xout = 2130837734;
			
			// aapt resource value: 0x7f0200e7
			public const int com_facebook_tooltip_blue_background = 2130837735;
			
			// aapt resource value: 0x7f0200e8
			public const int com_facebook_tooltip_blue_bottomnub = 2130837736;
			
			// aapt resource value: 0x7f0200e9
			public const int com_facebook_tooltip_blue_topnub = 2130837737;
			
			// aapt resource value: 0x7f0200ea
			public const int com_facebook_tooltip_blue_xout = 2130837738;
			
			// aapt resource value: 0x7f0200eb
			public const int com_facebook_top_background = 2130837739;
			
			// aapt resource value: 0x7f0200ec
			public const int com_facebook_top_button = 2130837740;
			
			// aapt resource value: 0x7f0200ed
			public const int com_facebook_usersettingsfragment_background_gradient = 2130837741;
			
			// aapt resource value: 0x7f0200ee
			public const int comments_reply_icon = 2130837742;
			
			// aapt resource value: 0x7f0200ef
			public const int common_signin_btn_icon_dark = 2130837743;
			
			// aapt resource value: 0x7f0200f0
			public const int common_signin_btn_icon_disabled_dark = 2130837744;
			
			// aapt resource value: 0x7f0200f1
			public const int common_signin_btn_icon_disabled_focus_dark = 2130837745;
			
			// aapt resource value: 0x7f0200f2
			public const int common_signin_btn_icon_disabled_focus_light = 2130837746;
			
			// aapt resource value: 0x7f0200f3
			public const int common_signin_btn_icon_disabled_light = 2130837747;
			
			// aapt resource value: 0x7f0200f4
			public const int common_signin_btn_icon_focus_dark = 2130837748;
			
			// aapt resource value: 0x7f0200f5
			public const int common_signin_btn_icon_focus_light = 2130837749;
			
			// aapt resource value: 0x7f0200f6
			public const int common_signin_btn_icon_light = 2130837750;
			
			// aapt resource value: 0x7f0200f7
			public const int common_signin_btn_icon_normal_dark = 2130837751;
			
			// aapt resource value: 0x7f0200f8
			public const int common_signin_btn_icon_normal_light = 2130837752;
			
			// aapt resource value: 0x7f0200f9
			public const int common_signin_btn_icon_pressed_dark = 2130837753;
			
			// aapt resource value: 0x7f0200fa
			public const int common_signin_btn_icon_pressed_light = 2130837754;
			
			// aapt resource value: 0x7f0200fb
			public const int common_signin_btn_text_dark = 2130837755;
			
			// aapt resource value: 0x7f0200fc
			public const int common_signin_btn_text_disabled_dark = 2130837756;
			
			// aapt resource value: 0x7f0200fd
			public const int common_signin_btn_text_disabled_focus_dark = 2130837757;
			
			// aapt resource value: 0x7f0200fe
			public const int common_signin_btn_text_disabled_focus_light = 2130837758;
			
			// aapt resource value: 0x7f0200ff
			public const int common_signin_btn_text_disabled_light = 2130837759;
			
			// aapt resource value: 0x7f020100
			public const int common_signin_btn_text_focus_dark = 2130837760;
			
			// aapt resource value: 0x7f020101
			public const int common_signin_btn_text_focus_light = 2130837761;
			
			// aapt resource value: 0x7f020102
			public const int common_signin_btn_text_light = 2130837762;
			
			// aapt resource value: 0x7f020103
			public const int common_signin_btn_text_normal_dark = 2130837763;
			
			// aapt resource value: 0x7f020104
			public const int common_signin_btn_text_normal_light = 2130837764;
			
			// aapt resource value: 0x7f020105
			public const int common_signin_btn_text_pressed_dark = 2130837765;
			
			// aapt resource value: 0x7f020106
			public const int common_signin_btn_text_pressed_light = 2130837766;
			
			// aapt resource value: 0x7f020107
			public const int critics_review = 2130837767;
			
			// aapt resource value: 0x7f020108
			public const int d_downloads_empty = 2130837768;
			
			// aapt resource value: 0x7f020109
			public const int dashed_circle = 2130837769;
			
			// aapt resource value: 0x7f02010a
			public const int dashed_square = 2130837770;
			
			// aapt resource value: 0x7f02010b
			public const int error_empty = 2130837771;
			
			// aapt resource value: 0x7f02010c
			public const int error_fail = 2130837772;
			
			// aapt resource value: 0x7f02010d
			public const int f_favorite = 2130837773;
			
			// aapt resource value: 0x7f02010e
			public const int f_favorite_artist = 2130837774;
			
			// aapt resource value: 0x7f02010f
			public const int f_favorite_artist_remove = 2130837775;
			
			// aapt resource value: 0x7f020110
			public const int f_favorites_empty = 2130837776;
			
			// aapt resource value: 0x7f020111
			public const int f_play_grey = 2130837777;
			
			// aapt resource value: 0x7f020112
			public const int facebook_badge = 2130837778;
			
			// aapt resource value: 0x7f020113
			public const int facebook_login_button = 2130837779;
			
			// aapt resource value: 0x7f020114
			public const int fb_login_button = 2130837780;
			
			// aapt resource value: 0x7f020115
			public const int fb_login_button_disabled = 2130837781;
			
			// aapt resource value: 0x7f020116
			public const int fb_login_button_focused = 2130837782;
			
			// aapt resource value: 0x7f020117
			public const int fb_login_button_pressed = 2130837783;
			
			// aapt resource value: 0x7f020118
			public const int focusable_item_selector = 2130837784;
			
			// aapt resource value: 0x7f020119
			public const int g_blue_progress_inside = 2130837785;
			
			// aapt resource value: 0x7f02011a
			public const int g_blue_progress_outside = 2130837786;
			
			// aapt resource value: 0x7f02011b
			public const int g_chevron = 2130837787;
			
			// aapt resource value: 0x7f02011c
			public const int g_chevron_select = 2130837788;
			
			// aapt resource value: 0x7f02011d
			public const int g_clock = 2130837789;
			
			// aapt resource value: 0x7f02011e
			public const int g_close_white_no_shadow = 2130837790;
			
			// aapt resource value: 0x7f02011f
			public const int g_feature_check = 2130837791;
			
			// aapt resource value: 0x7f020120
			public const int g_feature_empty = 2130837792;
			
			// aapt resource value: 0x7f020121
			public const int g_hardware = 2130837793;
			
			// aapt resource value: 0x7f020122
			public const int g_menu_black = 2130837794;
			
			// aapt resource value: 0x7f020123
			public const int g_menu_grey = 2130837795;
			
			// aapt resource value: 0x7f020124
			public const int g_menu_white = 2130837796;
			
			// aapt resource value: 0x7f020125
			public const int g_outline_add_grey = 2130837797;
			
			// aapt resource value: 0x7f020126
			public const int g_outline_add_white = 2130837798;
			
			// aapt resource value: 0x7f020127
			public const int g_outline_remove_grey = 2130837799;
			
			// aapt resource value: 0x7f020128
			public const int g_selbevio_logo_lg_white = 2130837800;
			
			// aapt resource value: 0x7f020129
			public const int g_selbevio_logo_sm_white = 2130837801;
			
			// aapt resource value: 0x7f02012a
			public const int g_search_clear_white = 2130837802;
			
			// aapt resource value: 0x7f02012b
			public const int g_search_glass_white = 2130837803;
			
			// aapt resource value: 0x7f02012c
			public const int g_select_ad = 2130837804;
			
			// aapt resource value: 0x7f02012d
			public const int g_select_ad_tablet = 2130837805;
			
			// aapt resource value: 0x7f02012e
			public const int g_select_downloads = 2130837806;
			
			// aapt resource value: 0x7f02012f
			public const int g_select_downloads_tablet = 2130837807;
			
			// aapt resource value: 0x7f020130
			public const int g_select_quality = 2130837808;
			
			// aapt resource value: 0x7f020131
			public const int g_select_quality_tablet = 2130837809;
			
			// aapt resource value: 0x7f020132
			public const int g_textfield_search_white = 2130837810;
			
			// aapt resource value: 0x7f020133
			public const int g_upgrade_arrow = 2130837811;
			
			// aapt resource value: 0x7f020134
			public const int g_upsell_background = 2130837812;
			
			// aapt resource value: 0x7f020135
			public const int green_rounded_rect = 2130837813;
			
			// aapt resource value: 0x7f020136
			public const int grey_button = 2130837814;
			
			// aapt resource value: 0x7f020137
			public const int grey_button_default = 2130837815;
			
			// aapt resource value: 0x7f020138
			public const int grey_button_disabled = 2130837816;
			
			// aapt resource value: 0x7f020139
			public const int grey_button_focused = 2130837817;
			
			// aapt resource value: 0x7f02013a
			public const int grey_button_pressed = 2130837818;
			
			// aapt resource value: 0x7f02013b
			public const int grey_button_text = 2130837819;
			
			// aapt resource value: 0x7f02013c
			public const int grid_item_image_placeholder = 2130837820;
			
			// aapt resource value: 0x7f02013d
			public const int h_onboarding_station_loading = 2130837821;
			
			// aapt resource value: 0x7f02013e
			public const int h_search = 2130837822;
			
			// aapt resource value: 0x7f02013f
			public const int h_station = 2130837823;
			
			// aapt resource value: 0x7f020140
			public const int h_textfield_search_gray = 2130837824;
			
			// aapt resource value: 0x7f020141
			public const int header_list_item_selector = 2130837825;
			
			// aapt resource value: 0x7f020142
			public const int home_button_focused = 2130837826;
			
			// aapt resource value: 0x7f020143
			public const int home_button_pressed = 2130837827;
			
			// aapt resource value: 0x7f020144
			public const int home_station = 2130837828;
			
			// aapt resource value: 0x7f020145
			public const int hr_megaphone_add_person = 2130837829;
			
			// aapt resource value: 0x7f020146
			public const int hr_megaphone_bg = 2130837830;
			
			// aapt resource value: 0x7f020147
			public const int hr_megaphone_close = 2130837831;
			
			// aapt resource value: 0x7f020148
			public const int hr_megaphone_close_selector = 2130837832;
			
			// aapt resource value: 0x7f020149
			public const int ic_action_share = 2130837833;
			
			// aapt resource value: 0x7f02014a
			public const int ic_action_widget_refresh = 2130837834;
			
			// aapt resource value: 0x7f02014b
			public const int ic_launcher = 2130837835;
			
			// aapt resource value: 0x7f02014c
			public const int ic_notification_exit = 2130837836;
			
			// aapt resource value: 0x7f02014d
			public const int ic_notification_pause = 2130837837;
			
			// aapt resource value: 0x7f02014e
			public const int ic_notification_play = 2130837838;
			
			// aapt resource value: 0x7f02014f
			public const int ic_notification_skip_next = 2130837839;
			
			// aapt resource value: 0x7f020150
			public const int ic_notification_skip_next_disabled = 2130837840;
			
			// aapt resource value: 0x7f020151
			public const int ic_notification_skip_previous = 2130837841;
			
			// aapt resource value: 0x7f020152
			public const int ic_notification_skip_previous_disabled = 2130837842;
			
			// aapt resource value: 0x7f020153
			public const int ic_plusone_medium_off_client = 2130837843;
			
			// aapt resource value: 0x7f020154
			public const int ic_plusone_small_off_client = 2130837844;
			
			// aapt resource value: 0x7f020155
			public const int ic_plusone_standard_off_client = 2130837845;
			
			// aapt resource value: 0x7f020156
			public const int ic_plusone_tall_off_client = 2130837846;
			
			// aapt resource value: 0x7f020157
			public const int ic_widget_synced_playlists_preview = 2130837847;
			
			// aapt resource value: 0x7f020158
			public const int icon_border_circle = 2130837848;
			
			// aapt resource value: 0x7f020159
			public const int intro_selbevio = 2130837849;
			
			// aapt resource value: 0x7f02015a
			public const int list_header_background_enable_color = 2130837850;
			
			// aapt resource value: 0x7f02015b
			public const int list_item_image_placeholder = 2130837851;
			
			// aapt resource value: 0x7f02015c
			public const int list_item_shadow = 2130837852;
			
			// aapt resource value: 0x7f02015d
			public const int list_selector = 2130837853;
			
			// aapt resource value: 0x7f02015e
			public const int list_selector_background_focus = 2130837854;
			
			// aapt resource value: 0x7f02015f
			public const int list_selector_background_pressed = 2130837855;
			
			// aapt resource value: 0x7f020160
			public const int list_selector_background_selected_default = 2130837856;
			
			// aapt resource value: 0x7f020161
			public const int list_selector_background_selected_focus = 2130837857;
			
			// aapt resource value: 0x7f020162
			public const int list_selector_background_selected_pressed = 2130837858;
			
			// aapt resource value: 0x7f020163
			public const int list_shuffle = 2130837859;
			
			// aapt resource value: 0x7f020164
			public const int listitem_play_btn_selector = 2130837860;
			
			// aapt resource value: 0x7f020165
			public const int live_event_green_circle = 2130837861;
			
			// aapt resource value: 0x7f020166
			public const int migration_browse = 2130837862;
			
			// aapt resource value: 0x7f020167
			public const int migration_browse_tablet = 2130837863;
			
			// aapt resource value: 0x7f020168
			public const int migration_favorites = 2130837864;
			
			// aapt resource value: 0x7f020169
			public const int migration_favorites_tablet = 2130837865;
			
			// aapt resource value: 0x7f02016a
			public const int migration_home = 2130837866;
			
			// aapt resource value: 0x7f02016b
			public const int migration_home_tablet = 2130837867;
			
			// aapt resource value: 0x7f02016c
			public const int migration_trending = 2130837868;
			
			// aapt resource value: 0x7f02016d
			public const int migration_trending_tablet = 2130837869;
			
			// aapt resource value: 0x7f02016e
			public const int modal_close = 2130837870;
			
			// aapt resource value: 0x7f02016f
			public const int modal_close_selector = 2130837871;
			
			// aapt resource value: 0x7f020170
			public const int mr_ic_audio_vol = 2130837872;
			
			// aapt resource value: 0x7f020171
			public const int mr_ic_media_route_connecting_holo_dark = 2130837873;
			
			// aapt resource value: 0x7f020172
			public const int mr_ic_media_route_connecting_holo_light = 2130837874;
			
			// aapt resource value: 0x7f020173
			public const int mr_ic_media_route_disabled_holo_dark = 2130837875;
			
			// aapt resource value: 0x7f020174
			public const int mr_ic_media_route_disabled_holo_light = 2130837876;
			
			// aapt resource value: 0x7f020175
			public const int mr_ic_media_route_holo_dark = 2130837877;
			
			// aapt resource value: 0x7f020176
			public const int mr_ic_media_route_holo_light = 2130837878;
			
			// aapt resource value: 0x7f020177
			public const int mr_ic_media_route_off_holo_dark = 2130837879;
			
			// aapt resource value: 0x7f020178
			public const int mr_ic_media_route_off_holo_light = 2130837880;
			
			// aapt resource value: 0x7f020179
			public const int mr_ic_media_route_on_0_holo_dark = 2130837881;
			
			// aapt resource value: 0x7f02017a
			public const int mr_ic_media_route_on_0_holo_light = 2130837882;
			
			// aapt resource value: 0x7f02017b
			public const int mr_ic_media_route_on_1_holo_dark = 2130837883;
			
			// aapt resource value: 0x7f02017c
			public const int mr_ic_media_route_on_1_holo_light = 2130837884;
			
			// aapt resource value: 0x7f02017d
			public const int mr_ic_media_route_on_2_holo_dark = 2130837885;
			
			// aapt resource value: 0x7f02017e
			public const int mr_ic_media_route_on_2_holo_light = 2130837886;
			
			// aapt resource value: 0x7f02017f
			public const int mr_ic_media_route_on_holo_dark = 2130837887;
			
			// aapt resource value: 0x7f020180
			public const int mr_ic_media_route_on_holo_light = 2130837888;
			
			// aapt resource value: 0x7f020181
			public const int myspin_sdk_button_keyboard = 2130837889;
			
			// aapt resource value: 0x7f020182
			public const int myspin_sdk_button_keyboard_flyin = 2130837890;
			
			// aapt resource value: 0x7f020183
			public const int myspin_sdk_button_keyboard_flyin_pushed = 2130837891;
			
			// aapt resource value: 0x7f020184
			public const int myspin_sdk_button_keyboard_flyin_pushed_top = 2130837892;
			
			// aapt resource value: 0x7f020185
			public const int myspin_sdk_button_keyboard_flyin_top = 2130837893;
			
			// aapt resource value: 0x7f020186
			public const int myspin_sdk_button_keyboard_left = 2130837894;
			
			// aapt resource value: 0x7f020187
			public const int myspin_sdk_button_keyboard_ok = 2130837895;
			
			// aapt resource value: 0x7f020188
			public const int myspin_sdk_button_keyboard_ok_pushed = 2130837896;
			
			// aapt resource value: 0x7f020189
			public const int myspin_sdk_button_keyboard_ok_pushed_top = 2130837897;
			
			// aapt resource value: 0x7f02018a
			public const int myspin_sdk_button_keyboard_ok_top = 2130837898;
			
			// aapt resource value: 0x7f02018b
			public const int myspin_sdk_button_keyboard_pushed = 2130837899;
			
			// aapt resource value: 0x7f02018c
			public const int myspin_sdk_button_keyboard_pushed2 = 2130837900;
			
			// aapt resource value: 0x7f02018d
			public const int myspin_sdk_button_keyboard_pushed2_top = 2130837901;
			
			// aapt resource value: 0x7f02018e
			public const int myspin_sdk_button_keyboard_pushed_top = 2130837902;
			
			// aapt resource value: 0x7f02018f
			public const int myspin_sdk_button_keyboard_right = 2130837903;
			
			// aapt resource value: 0x7f020190
			public const int myspin_sdk_button_keyboard_top = 2130837904;
			
			// aapt resource value: 0x7f020191
			public const int myspin_sdk_button_left_inactive = 2130837905;
			
			// aapt resource value: 0x7f020192
			public const int myspin_sdk_button_right_inactive = 2130837906;
			
			// aapt resource value: 0x7f020193
			public const int myspin_sdk_currentlocation = 2130837907;
			
			// aapt resource value: 0x7f020194
			public const int myspin_sdk_currentlocation_circle = 2130837908;
			
			// aapt resource value: 0x7f020195
			public const int myspin_sdk_icon_button_backspace = 2130837909;
			
			// aapt resource value: 0x7f020196
			public const int myspin_sdk_icon_button_erase = 2130837910;
			
			// aapt resource value: 0x7f020197
			public const int myspin_sdk_icon_button_key_caps1 = 2130837911;
			
			// aapt resource value: 0x7f020198
			public const int myspin_sdk_icon_button_key_caps2 = 2130837912;
			
			// aapt resource value: 0x7f020199
			public const int myspin_sdk_icon_button_key_caps3 = 2130837913;
			
			// aapt resource value: 0x7f02019a
			public const int myspin_sdk_icon_button_key_language = 2130837914;
			
			// aapt resource value: 0x7f02019b
			public const int myspin_sdk_icon_button_key_nextpage1 = 2130837915;
			
			// aapt resource value: 0x7f02019c
			public const int myspin_sdk_icon_button_key_nextpage2 = 2130837916;
			
			// aapt resource value: 0x7f02019d
			public const int myspin_sdk_icon_button_keyboard = 2130837917;
			
			// aapt resource value: 0x7f02019e
			public const int myspin_sdk_icon_connected = 2130837918;
			
			// aapt resource value: 0x7f02019f
			public const int myspin_sdk_keyboard_back = 2130837919;
			
			// aapt resource value: 0x7f0201a0
			public const int myspin_sdk_keyboard_flyin = 2130837920;
			
			// aapt resource value: 0x7f0201a1
			public const int myspin_sdk_maps_pin = 2130837921;
			
			// aapt resource value: 0x7f0201a2
			public const int mystery_art = 2130837922;
			
			// aapt resource value: 0x7f0201a3
			public const int notification_bg = 2130837923;

			// aapt resource value: 0x7f020276
			public const int notification_item_background_color = 2130838134;

			// aapt resource value: 0x7f020277
			public const int notification_item_background_color_pressed = 2130838135;
			
			// aapt resource value: 0x7f0201a4
			public const int notification_next_button = 2130837924;
			
			// aapt resource value: 0x7f0201a5
			public const int notification_next_button_pressed = 2130837925;
			
			// aapt resource value: 0x7f0201a6
			public const int notification_pause_button = 2130837926;
			
			// aapt resource value: 0x7f0201a7
			public const int notification_pause_button_pressed = 2130837927;
			
			// aapt resource value: 0x7f0201a8
			public const int notification_play_button = 2130837928;
			
			// aapt resource value: 0x7f0201a9
			public const int notification_play_button_pressed = 2130837929;
			
			// aapt resource value: 0x7f0201aa
			public const int notification_player_next = 2130837930;
			
			// aapt resource value: 0x7f0201ab
			public const int notification_player_pause = 2130837931;
			
			// aapt resource value: 0x7f0201ac
			public const int notification_progress = 2130837932;
			
			// aapt resource value: 0x7f0201ad
			public const int notification_progress_filled = 2130837933;
			
			// aapt resource value: 0x7f0201ae
			public const int notification_progress_unfilled = 2130837934;
			
			// aapt resource value: 0x7f0201af
			public const int now_playing_icon = 2130837935;
			
			// aapt resource value: 0x7f0201b0
			public const int offline_badge = 2130837936;
			
			// aapt resource value: 0x7f0201b1
			public const int offline_outline = 2130837937;
			
			// aapt resource value: 0x7f0201b2
			public const int onboarding_back = 2130837938;
			
			// aapt resource value: 0x7f0201b3
			public const int options_button = 2130837939;
			
			// aapt resource value: 0x7f0201b4
			public const int options_button_default = 2130837940;
			
			// aapt resource value: 0x7f0201b5
			public const int options_button_focused = 2130837941;
			
			// aapt resource value: 0x7f0201b6
			public const int options_button_pressed = 2130837942;
			
			// aapt resource value: 0x7f0201b7
			public const int p_blurred_loader_dark = 2130837943;
			
			// aapt resource value: 0x7f0201b8
			public const int p_catalog_page = 2130837944;
			
			// aapt resource value: 0x7f0201b9
			public const int p_favorite_off_disabled = 2130837945;
			
			// aapt resource value: 0x7f0201ba
			public const int p_favorite_off_focused = 2130837946;
			
			// aapt resource value: 0x7f0201bb
			public const int p_favorite_off_normal = 2130837947;
			
			// aapt resource value: 0x7f0201bc
			public const int p_favorite_off_pressed = 2130837948;
			
			// aapt resource value: 0x7f0201bd
			public const int p_favorite_on_disabled = 2130837949;
			
			// aapt resource value: 0x7f0201be
			public const int p_favorite_on_focused = 2130837950;
			
			// aapt resource value: 0x7f0201bf
			public const int p_favorite_on_normal = 2130837951;
			
			// aapt resource value: 0x7f0201c0
			public const int p_favorite_on_pressed = 2130837952;
			
			// aapt resource value: 0x7f0201c1
			public const int p_fforward_disabled = 2130837953;
			
			// aapt resource value: 0x7f0201c2
			public const int p_more_disabled = 2130837954;
			
			// aapt resource value: 0x7f0201c3
			public const int p_more_focused = 2130837955;
			
			// aapt resource value: 0x7f0201c4
			public const int p_more_normal = 2130837956;
			
			// aapt resource value: 0x7f0201c5
			public const int p_more_pressed = 2130837957;
			
			// aapt resource value: 0x7f0201c6
			public const int p_pause_small_disabled = 2130837958;
			
			// aapt resource value: 0x7f0201c7
			public const int p_pause_small_focused = 2130837959;
			
			// aapt resource value: 0x7f0201c8
			public const int p_pause_small_normal = 2130837960;
			
			// aapt resource value: 0x7f0201c9
			public const int p_pause_small_pressed = 2130837961;
			
			// aapt resource value: 0x7f0201ca
			public const int p_play_small_disabled = 2130837962;
			
			// aapt resource value: 0x7f0201cb
			public const int p_play_small_focused = 2130837963;
			
			// aapt resource value: 0x7f0201cc
			public const int p_play_small_normal = 2130837964;
			
			// aapt resource value: 0x7f0201cd
			public const int p_play_small_pressed = 2130837965;
			
			// aapt resource value: 0x7f0201ce
			public const int p_rewind_disabled = 2130837966;
			
			// aapt resource value: 0x7f0201cf
			public const int p_stop_disabled = 2130837967;
			
			// aapt resource value: 0x7f0201d0
			public const int p_stop_focused = 2130837968;
			
			// aapt resource value: 0x7f0201d1
			public const int p_stop_normal = 2130837969;
			
			// aapt resource value: 0x7f0201d2
			public const int p_stop_pressed = 2130837970;
			
			// aapt resource value: 0x7f0201d3
			public const int p_stop_small_disabled = 2130837971;
			
			// aapt resource value: 0x7f0201d4
			public const int p_stop_small_focused = 2130837972;
			
			// aapt resource value: 0x7f0201d5
			public const int p_stop_small_normal = 2130837973;
			
			// aapt resource value: 0x7f0201d6
			public const int p_stop_small_pressed = 2130837974;
			
			// aapt resource value: 0x7f0201d7
			public const int p_upgrade_ad = 2130837975;
			
			// aapt resource value: 0x7f0201d8
			public const int pill_button_rounded_rect = 2130837976;
			
			// aapt resource value: 0x7f020275
			public const int placeholder = 2130838133;

			// aapt resource value: 0x7f0201d9
			public const int player_ad_text_border = 2130837977;
			
			// aapt resource value: 0x7f0201da
			public const int player_ad_upgrade = 2130837978;
			
			// aapt resource value: 0x7f0201db
			public const int player_close_button = 2130837979;
			
			// aapt resource value: 0x7f0201dc
			public const int player_close_focused = 2130837980;
			
			// aapt resource value: 0x7f0201dd
			public const int player_close_normal = 2130837981;
			
			// aapt resource value: 0x7f0201de
			public const int player_close_pressed = 2130837982;
			
			// aapt resource value: 0x7f0201df
			public const int player_controls_shield = 2130837983;
			
			// aapt resource value: 0x7f0201e0
			public const int player_error_empty = 2130837984;
			
			// aapt resource value: 0x7f0201e1
			public const int player_error_fail = 2130837985;
			
			// aapt resource value: 0x7f0201e2
			public const int player_fforward_disabled = 2130837986;
			
			// aapt resource value: 0x7f0201e3
			public const int player_fforward_focused = 2130837987;
			
			// aapt resource value: 0x7f0201e4
			public const int player_fforward_normal = 2130837988;
			
			// aapt resource value: 0x7f0201e5
			public const int player_fforward_pressed = 2130837989;
			
			// aapt resource value: 0x7f0201e6
			public const int player_list_selector = 2130837990;
			
			// aapt resource value: 0x7f0201e7
			public const int player_menu = 2130837991;
			
			// aapt resource value: 0x7f0201e8
			public const int player_menu_focused = 2130837992;
			
			// aapt resource value: 0x7f0201e9
			public const int player_menu_normal = 2130837993;
			
			// aapt resource value: 0x7f0201ea
			public const int player_menu_pressed = 2130837994;
			
			// aapt resource value: 0x7f0201eb
			public const int player_next = 2130837995;
			
			// aapt resource value: 0x7f0201ec
			public const int player_pause = 2130837996;
			
			// aapt resource value: 0x7f0201ed
			public const int player_pause_disabled = 2130837997;
			
			// aapt resource value: 0x7f0201ee
			public const int player_pause_focused = 2130837998;
			
			// aapt resource value: 0x7f0201ef
			public const int player_pause_normal = 2130837999;
			
			// aapt resource value: 0x7f0201f0
			public const int player_pause_pressed = 2130838000;
			
			// aapt resource value: 0x7f0201f1
			public const int player_play = 2130838001;
			
			// aapt resource value: 0x7f0201f2
			public const int player_play_disabled = 2130838002;
			
			// aapt resource value: 0x7f0201f3
			public const int player_play_focused = 2130838003;
			
			// aapt resource value: 0x7f0201f4
			public const int player_play_normal = 2130838004;
			
			// aapt resource value: 0x7f0201f5
			public const int player_play_pressed = 2130838005;
			
			// aapt resource value: 0x7f0201f6
			public const int player_prev = 2130838006;
			
			// aapt resource value: 0x7f0201f7
			public const int player_progress_thumb = 2130838007;
			
			// aapt resource value: 0x7f0201f8
			public const int player_progress_white = 2130838008;
			
			// aapt resource value: 0x7f0201f9
			public const int player_remote_indicator = 2130838009;
			
			// aapt resource value: 0x7f0201fa
			public const int player_repeat = 2130838010;
			
			// aapt resource value: 0x7f0201fb
			public const int player_repeat_focused = 2130838011;
			
			// aapt resource value: 0x7f0201fc
			public const int player_repeat_normal = 2130838012;
			
			// aapt resource value: 0x7f0201fd
			public const int player_repeat_off = 2130838013;
			
			// aapt resource value: 0x7f0201fe
			public const int player_repeat_once = 2130838014;
			
			// aapt resource value: 0x7f0201ff
			public const int player_repeat_once_focused = 2130838015;
			
			// aapt resource value: 0x7f020200
			public const int player_repeat_once_normal = 2130838016;
			
			// aapt resource value: 0x7f020201
			public const int player_repeat_once_pressed = 2130838017;
			
			// aapt resource value: 0x7f020202
			public const int player_repeat_pressed = 2130838018;
			
			// aapt resource value: 0x7f020203
			public const int player_rewind_disabled = 2130838019;
			
			// aapt resource value: 0x7f020204
			public const int player_rewind_focused = 2130838020;
			
			// aapt resource value: 0x7f020205
			public const int player_rewind_normal = 2130838021;
			
			// aapt resource value: 0x7f020206
			public const int player_rewind_pressed = 2130838022;
			
			// aapt resource value: 0x7f020207
			public const int player_scrubber_dot = 2130838023;
			
			// aapt resource value: 0x7f020208
			public const int player_scrubber_fill = 2130838024;
			
			// aapt resource value: 0x7f020209
			public const int player_scrubber_secondary_fill = 2130838025;
			
			// aapt resource value: 0x7f02020a
			public const int player_scrubber_track = 2130838026;
			
			// aapt resource value: 0x7f02020b
			public const int player_shuffle_focused = 2130838027;
			
			// aapt resource value: 0x7f02020c
			public const int player_shuffle_normal = 2130838028;
			
			// aapt resource value: 0x7f02020d
			public const int player_shuffle_off = 2130838029;
			
			// aapt resource value: 0x7f02020e
			public const int player_shuffle_on = 2130838030;
			
			// aapt resource value: 0x7f02020f
			public const int player_shuffle_pressed = 2130838031;
			
			// aapt resource value: 0x7f020210
			public const int player_small_pause = 2130838032;
			
			// aapt resource value: 0x7f020211
			public const int player_small_pause_focused = 2130838033;
			
			// aapt resource value: 0x7f020212
			public const int player_small_pause_normal = 2130838034;
			
			// aapt resource value: 0x7f020213
			public const int player_small_pause_off = 2130838035;
			
			// aapt resource value: 0x7f020214
			public const int player_small_pause_pressed = 2130838036;
			
			// aapt resource value: 0x7f020215
			public const int player_small_play = 2130838037;
			
			// aapt resource value: 0x7f020216
			public const int player_small_play_focused = 2130838038;
			
			// aapt resource value: 0x7f020217
			public const int player_small_play_normal = 2130838039;
			
			// aapt resource value: 0x7f020218
			public const int player_small_play_off = 2130838040;
			
			// aapt resource value: 0x7f020219
			public const int player_small_play_pressed = 2130838041;
			
			// aapt resource value: 0x7f02021a
			public const int player_small_stop = 2130838042;
			
			// aapt resource value: 0x7f02021b
			public const int player_widget_intermediate = 2130838043;
			
			// aapt resource value: 0x7f02021c
			public const int player_widget_large = 2130838044;
			
			// aapt resource value: 0x7f02021d
			public const int player_widget_small = 2130838045;
			
			// aapt resource value: 0x7f02021e
			public const int preset_control_slider_dot = 2130838046;
			
			// aapt resource value: 0x7f02021f
			public const int progress_bg_holo_light = 2130838047;
			
			// aapt resource value: 0x7f020220
			public const int progress_horizontal_holo_light = 2130838048;
			
			// aapt resource value: 0x7f020221
			public const int progress_medium_white = 2130838049;
			
			// aapt resource value: 0x7f020222
			public const int progress_primary_holo_light = 2130838050;
			
			// aapt resource value: 0x7f020223
			public const int progress_secondary_holo_light = 2130838051;
			
			// aapt resource value: 0x7f020224
			public const int selbevio_badge = 2130838052;
			
			// aapt resource value: 0x7f020225
			public const int remote_shield = 2130838053;
			
			// aapt resource value: 0x7f020226
			public const int rounded_corners_border = 2130838054;
			
			// aapt resource value: 0x7f020227
			public const int rounded_rect_grey = 2130838055;
			
			// aapt resource value: 0x7f020228
			public const int rounded_rect_search = 2130838056;
			
			// aapt resource value: 0x7f020229
			public const int rounded_rect_white = 2130838057;
			
			// aapt resource value: 0x7f02022a
			public const int search_input_icon = 2130838058;
			
			// aapt resource value: 0x7f02022b
			public const int seekbar_progress = 2130838059;
			
			// aapt resource value: 0x7f02022c
			public const int select_header_mask = 2130838060;
			
			// aapt resource value: 0x7f02022d
			public const int selected_dot = 2130838061;
			
			// aapt resource value: 0x7f02022e
			public const int selected_list_selector = 2130838062;
			
			// aapt resource value: 0x7f02022f
			public const int sidebar_separator = 2130838063;
			
			// aapt resource value: 0x7f020230
			public const int sidebar_shadow = 2130838064;
			
			// aapt resource value: 0x7f020231
			public const int sidenav_offline = 2130838065;
			
			// aapt resource value: 0x7f020232
			public const int sidenav_online = 2130838066;
			
			// aapt resource value: 0x7f020233
			public const int signup_envelope = 2130838067;
			
			// aapt resource value: 0x7f020234
			public const int songkick = 2130838068;
			
			// aapt resource value: 0x7f020235
			public const int spinner = 2130838069;
			
			// aapt resource value: 0x7f020236
			public const int spinner_76_inner_holo = 2130838070;
			
			// aapt resource value: 0x7f020237
			public const int spinner_76_outer_holo = 2130838071;
			
			// aapt resource value: 0x7f020238
			public const int spotlight_edu_bg = 2130838072;
			
			// aapt resource value: 0x7f020239
			public const int spotlight_edu_bg_tall = 2130838073;
			
			// aapt resource value: 0x7f02023a
			public const int spotlight_onboarding_gradient_top = 2130838074;
			
			// aapt resource value: 0x7f02023b
			public const int station_dark_outline = 2130838075;
			
			// aapt resource value: 0x7f02023c
			public const int station_icon = 2130838076;
			
			// aapt resource value: 0x7f02023d
			public const int station_light_outline = 2130838077;
			
			// aapt resource value: 0x7f02023e
			public const int stations_clear_icon = 2130838078;
			
			// aapt resource value: 0x7f02023f
			public const int stations_glass_icon = 2130838079;
			
			// aapt resource value: 0x7f020240
			public const int stations_grid_overlay = 2130838080;
			
			// aapt resource value: 0x7f020241
			public const int status_selbevio = 2130838081;
			
			// aapt resource value: 0x7f020242
			public const int status_sync = 2130838082;
			
			// aapt resource value: 0x7f020243
			public const int suggested_users_facebook_connect_pressed = 2130838083;
			
			// aapt resource value: 0x7f020244
			public const int suggested_users_facebook_connect_selector = 2130838084;
			
			// aapt resource value: 0x7f020245
			public const int suggested_users_twitter_connect_pressed = 2130838085;
			
			// aapt resource value: 0x7f020246
			public const int suggested_users_twitter_connect_selector = 2130838086;
			
			// aapt resource value: 0x7f020247
			public const int sync_notification_placeholder = 2130838087;
			
			// aapt resource value: 0x7f020248
			public const int synced_badge = 2130838088;
			
			// aapt resource value: 0x7f020249
			public const int syncing_badge = 2130838089;
			
			// aapt resource value: 0x7f02024a
			public const int syncing_badge_enable = 2130838090;
			
			// aapt resource value: 0x7f02024b
			public const int syncing_badge_tapped = 2130838091;
			
			// aapt resource value: 0x7f02024c
			public const int tab_deselected = 2130838092;
			
			// aapt resource value: 0x7f02024d
			public const int tab_selected = 2130838093;
			
			// aapt resource value: 0x7f02024e
			public const int text_cursor = 2130838094;
			
			// aapt resource value: 0x7f02024f
			public const int text_input = 2130838095;
			
			// aapt resource value: 0x7f020250
			public const int theme_selbevio_launch_image = 2130838096;
			
			// aapt resource value: 0x7f020251
			public const int theme_selbevio_launcher_icon = 2130838097;
			
			// aapt resource value: 0x7f020252
			public const int theme_selbevio_nav_bar_logo = 2130838098;
			
			// aapt resource value: 0x7f020253
			public const int theme_selbevio_nav_bar_logo_offline = 2130838099;
			
			// aapt resource value: 0x7f020254
			public const int theme_selbevio_nav_bar_logo_online = 2130838100;
			
			// aapt resource value: 0x7f020255
			public const int theme_selbevio_navigation_list_selector = 2130838101;
			
			// aapt resource value: 0x7f020256
			public const int theme_selbevio_splash = 2130838102;
			
			// aapt resource value: 0x7f020257
			public const int theme_selbevio_widget_logo = 2130838103;
			
			// aapt resource value: 0x7f020258
			public const int thumbs_down = 2130838104;
			
			// aapt resource value: 0x7f020259
			public const int thumbs_up = 2130838105;
			
			// aapt resource value: 0x7f02025a
			public const int transparent_gradient_mask = 2130838106;
			
			// aapt resource value: 0x7f02025b
			public const int twitter_badge = 2130838107;
			
			// aapt resource value: 0x7f02025c
			public const int unlock_list_item_selector = 2130838108;
			
			// aapt resource value: 0x7f02025d
			public const int upgrade = 2130838109;
			
			// aapt resource value: 0x7f02025e
			public const int upgrade_arrow = 2130838110;
			
			// aapt resource value: 0x7f02025f
			public const int upsell_background = 2130838111;
			
			// aapt resource value: 0x7f020260
			public const int user_grid_button_bl = 2130838112;
			
			// aapt resource value: 0x7f020261
			public const int user_grid_button_bl_pressed = 2130838113;
			
			// aapt resource value: 0x7f020262
			public const int user_grid_button_br = 2130838114;
			
			// aapt resource value: 0x7f020263
			public const int user_grid_button_br_pressed = 2130838115;
			
			// aapt resource value: 0x7f020264
			public const int user_grid_button_tl = 2130838116;
			
			// aapt resource value: 0x7f020265
			public const int user_grid_button_tl_pressed = 2130838117;
			
			// aapt resource value: 0x7f020266
			public const int user_grid_button_tr = 2130838118;
			
			// aapt resource value: 0x7f020267
			public const int user_grid_button_tr_pressed = 2130838119;
			
			// aapt resource value: 0x7f020268
			public const int user_rounded_rect = 2130838120;
			
			// aapt resource value: 0x7f020269
			public const int warning_icon = 2130838121;
			
			// aapt resource value: 0x7f02026a
			public const int white_button = 2130838122;
			
			// aapt resource value: 0x7f02026b
			public const int white_button_bg = 2130838123;
			
			// aapt resource value: 0x7f02026c
			public const int white_button_pressed = 2130838124;
			
			// aapt resource value: 0x7f02026d
			public const int white_next_arrow = 2130838125;
			
			// aapt resource value: 0x7f02026e
			public const int white_selbevio = 2130838126;
			
			// aapt resource value: 0x7f02026f
			public const int white_stroke_rounded_rect = 2130838127;
			
			// aapt resource value: 0x7f020270
			public const int widget_bkg = 2130838128;
			
			// aapt resource value: 0x7f020271
			public const int widget_synced_playlists_button_bg = 2130838129;
			
			// aapt resource value: 0x7f020272
			public const int y_remove = 2130838130;
			
			// aapt resource value: 0x7f020273
			public const int y_search = 2130838131;
			
			public const int HeartEmptyIcon = 2130838140;
			
			public const int HeartIcon = 2130838141;
			
			public const int abc_text_select_handle_left_mtrl = 2130838142;
			
			public const int abc_text_select_handle_right_mtrl = 2130838143;
			
			public const int action_bar_logo = 2130838144;
			
			public const int action_button_background = 2130838145;
			
			public const int album_placeholder_background = 2130838146;
			
			public const int album_placeholder_track = 2130838147;
			
			public const int albumart_notification = 2130838148;
			
			public const int arrow_otherarea_normal = 2130838149;
			
			public const int arrow_otherarea_with_text_normal = 2130838150;
			
			public const int arrow_otherarea_with_text_white = 2130838151;
			
			public const int arrow_toparea_normal = 2130838152;
			
			public const int arrow_toparea_with_text_normal = 2130838153;
			
			public const int arrow_toparea_with_text_white = 2130838154;
			
			public const int background_discovery = 2130838155;
			
			public const int background_sourceitem_selector = 2130838156;
			
			public const int background_sourceitemheader_selector = 2130838157;
			
			public const int badge_station = 2130838158;
			
			public const int ban_player_widget_button_background_dark_focused_state = 2130838159;
			
			public const int blank_icon = 2130838160;
			
			public const int chart_placeholder = 2130838161;
			
			public const int checkmark_white = 2130838162;
			
			public const int circle_check = 2130838163;
			
			public const int clickable_display_area_suggested_user = 2130838164;
			
			public const int connection_status_background_highlight = 2130838165;
			
			public const int connection_status_work_access = 2130838166;
			
			public const int default_background = 2130838167;
			
			public const int default_square_album_48dp_color = 2130838168;
			
			public const int default_user_icon = 2130838169;
			
			public const int empty_list_purchased_icon_2x = 2130838170;
			
			public const int empty_state_downloads = 2130838171;
			
			public const int favorite_player_widget_button_background_dark = 2130838172;
			
			public const int favorite_player_widget_button_background_dark_focused_state = 2130838173;
			
			public const int footer_controls_pause_to_play = 2130838174;
			
			public const int footer_controls_play_to_pause = 2130838175;
			
			public const int footer_controls_stop_to_play = 2130838176;
			
			public const int gridview_background = 2130838177;
			
			public const int highlight_blue_gradient = 2130838178;
			
			public const int ic_action_add_person = 2130838179;
			
			public const int ic_action_check = 2130838180;
			
			public const int ic_action_off = 2130838181;
			
			public const int ic_action_on = 2130838182;
			
			public const int ic_action_privacy_off = 2130838183;
			
			public const int ic_action_privacy_on = 2130838184;
			
			public const int ic_action_return_with_arrows_disabled = 2130838185;
			
			public const int ic_action_return_with_arrows_enabled = 2130838186;
			
			public const int ic_album_disc_outline = 2130838187;
			
			public const int ic_clear = 2130838188;
			
			public const int ic_clear_onpress = 2130838189;
			
			public const int ic_download = 2130838190;
			
			public const int ic_downloaded = 2130838191;
			
			public const int ic_favorite = 2130838192;
			
			public const int ic_favorited = 2130838193;
			
			public const int ic_image_placeholder = 2130838194;
			
			public const int ic_notif = 2130838195;
			
			public const int ic_play_arrow_small = 2130838196;
			
			public const int ic_selbevio_album_placeholder = 2130838197;
			
			public const int icon_check = 2130838198;
			
			public const int icon_cross = 2130838199;
			
			public const int icon_external = 2130838200;
			
			public const int icon_generalerror_hero = 2130838201;
			
			public const int icon_plus = 2130838202;
			
			public const int icon_sourceitemsocialrdio = 2130838203;
			
			public const int icon_sourceitemsocialtwitter = 2130838204;
			
			public const int icon_synced = 2130838205;
			
			public const int instant_mix = 2130838206;
			
			public const int launch_icon = 2130838207;
			
			public const int list_header_bkg = 2130838208;
			
			public const int list_item__selected = 2130838209;
			
			public const int list_item_background = 2130838210;
			
			public const int list_item_bkg = 2130838211;
			
			public const int live_dark = 2130838212;
			
			public const int loader_blur_wide = 2130838213;
			
			public const int miniplayer_station_icon_dark = 2130838214;
			
			public const int navigation_background = 2130838215;
			
			public const int navigation_background_highlight = 2130838216;
			
			public const int no_artwork_large = 2130838217;
			
			public const int nohearted_icon = 2130838218;
			
			public const int now_playing_indicator = 2130838219;
			
			public const int onboarding_search_text_cursor = 2130838220;
			
			public const int overflow_white = 2130838221;
			
			public const int placeholder_image_small = 2130838222;
			
			public const int placeholder_nowsource_sourceitem = 2130838223;
			
			public const int play_green = 2130838224;
			
			public const int player_buttons_loop_1 = 2130838225;
			
			public const int player_buttons_loop_all = 2130838226;
			
			public const int player_buttons_loop_off = 2130838227;
			
			public const int player_buttons_shuffle = 2130838228;
			
			public const int player_buttons_shuffle_black = 2130838229;
			
			public const int player_buttons_shuffle_off = 2130838230;
			
			public const int player_buttons_shuffle_on = 2130838231;
			
			public const int player_collapse_nostripe = 2130838232;
			
			public const int player_controls_shield_orange = 2130838233;
			
			public const int player_ellipsis = 2130838234;
			
			public const int player_ellipsis_disabled = 2130838235;
			
			public const int player_fav_off = 2130838236;
			
			public const int player_fav_off_disabled = 2130838237;
			
			public const int player_fav_on = 2130838238;
			
			public const int player_fav_on_disabled = 2130838239;
			
			public const int player_like_btn = 2130838240;
			
			public const int player_menu_collapse_nostripe = 2130838241;
			
			public const int player_not_liked_btn = 2130838242;
			
			public const int player_not_playing_live = 2130838243;
			
			public const int player_not_playing_live_small = 2130838244;
			
			public const int player_not_skip_icon = 2130838245;
			
			public const int player_notplaying_btn = 2130838246;
			
			public const int player_pause_to_play = 2130838247;
			
			public const int player_play_stop_black = 2130838248;
			
			public const int player_playing_btn = 2130838249;
			
			public const int player_queue_jump_indicator = 2130838250;
			
			public const int player_reflection = 2130838251;
			
			public const int player_repeat_all = 2130838252;
			
			public const int player_repeat_none_black = 2130838253;
			
			public const int player_repeat_one = 2130838254;
			
			public const int player_skip_btn_small = 2130838255;
			
			public const int player_slipthumb = 2130838256;
			
			public const int player_stop_to_play_stop_black = 2130838257;
			
			public const int player_thumb_down_liked = 2130838258;
			
			public const int player_thumb_up = 2130838259;
			
			public const int player_thumb_up_liked = 2130838260;
			
			public const int player_widget_placeholder = 2130838261;
			
			public const int playerart_default = 2130838262;
			
			public const int playlist_icon_temp = 2130838263;
			
			public const int search_clear_normal = 2130838264;
			
			public const int search_cursor = 2130838265;
			
			public const int search_edittext_background = 2130838266;
			
			public const int segmented_control_tab = 2130838267;
			
			public const int segmented_control_tab_highlighted = 2130838268;
			
			public const int segmentedcontrols_background_selected_automotive = 2130838269;
			
			public const int selbevio_background = 2130838270;
			
			public const int selector_list_item_background = 2130838271;
			
			public const int shadow = 2130838272;
			
			public const int shadow_discovery_header = 2130838273;
			
			public const int station_attribution_echonest = 2130838274;
			
			public const int status_icon_51 = 2130838275;
			
			public const int stream_live_icon_green = 2130838276;
			
			public const int style_largeavatar_brand = 2130838277;
			
			public const int sync = 2130838278;
			
			public const int sync_complete = 2130838279;
			
			public const int tasteday_more_artists_menu_button = 2130838280;
			
			public const int text_cursor_drawable = 2130838281;
			
			public const int thumb_down_filled = 2130838282;
			
			public const int thumb_down_item = 2130838283;
			
			public const int thumb_up_filled = 2130838284;
			
			public const int thumb_up_item = 2130838285;
			
			public const int tile_live_radio_favorite = 2130838286;
			
			public const int tile_live_radio_favorite_enabled = 2130838287;
			
			public const int toast_msg_error = 2130838288;
			
			public const int toast_msg_success = 2130838289;
			
			public const int track_list_item_radio_add = 2130838290;
			
			public const int trial_ended_circle = 2130838291;
			
			public const int unknown_artist_body = 2130838292;
			
			public const int unlock_avatar_progress = 2130838293;
			
			public const int user_picture = 2130838294;
			
			public const int video_pause = 2130838295;
			
			public const int video_play = 2130838296;
			
			public const int video_stop = 2130838297;
			
			public const int wide_header_icon_mask = 2130838298;
			
			public const int wide_header_icon_mask_wide = 2130838299;
			
			public const int widget_player_repeat_all_selector = 2130838300;
			
			public const int widget_player_repeat_off_selector = 2130838301;
			
			public const int widget_player_repeat_track_selector = 2130838302;
			
			public const int widget_player_shuffle_off_selector = 2130838303;
			
			public const int widget_player_shuffle_on_selector = 2130838304;
			
			public const int widget_playpause_button_pause_selector = 2130838305;
			
			public const int widget_playpause_button_play_selector = 2130838306;
		}
	}
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace Tornelio {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Animation {
			
			public const int blink_timer = 2130968576;
			public const int decelerate_cubic = 2130968577;
			public const int decelerate_quint = 2130968578;
			public const int scaler_popup_enter = 2130968579;
			public const int scaler_popup_exit = 2130968580;
			public const int tablet_dropdown_enter = 2130968581;
			public const int tablet_dropdown_exit = 2130968582;
			public const int cook_timer_anim = 2130968583;
			public const int timerAnimation = 2130968584;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Array {
			
			public const int meal_list = 2131623941;
			public const int nav_list = 2131623942;
			public const int sort_options = 2131623940;
			public const int syncFreqs = 2131623936;
			public const int syncFreqsValues = 2131623937;
			public const int timerSounds = 2131623938;
			public const int timerSoundsValues = 2131623939;
			public const int nav_titles = 2131623943;
			public const int sort_choices = 2131623944;
			
			static Array() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Attribute {
			
			public const int confirm_logout = 2130771989;
			public const int done_button_background = 2130771983;
			public const int done_button_text = 2130771981;
			public const int extra_fields = 2130771978;
			public const int fetch_user_info = 2130771990;
			public const int font = 2130771975;
			public const int fontProviderAuthority = 2130771968;
			public const int fontProviderCerts = 2130771971;
			public const int fontProviderFetchStrategy = 2130771972;
			public const int fontProviderFetchTimeout = 2130771973;
			public const int fontProviderPackage = 2130771969;
			public const int fontProviderQuery = 2130771970;
			public const int fontStyle = 2130771974;
			public const int fontWeight = 2130771976;
			public const int is_cropped = 2130771994;
			public const int login_text = 2130771991;
			public const int logout_text = 2130771992;
			public const int multi_select = 2130771984;
			public const int preset_size = 2130771993;
			public const int radius_in_meters = 2130771985;
			public const int results_limit = 2130771986;
			public const int search_text = 2130771987;
			public const int show_pictures = 2130771977;
			public const int show_search_box = 2130771988;
			public const int show_title_bar = 2130771979;
			public const int title_bar_background = 2130771982;
			public const int title_text = 2130771980;
			public const int vpiTabPageIndicatorStyle = 2130771995;
			public const int vpiTabTextStyle = 2130771996;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Boolean {
			
			public const int abc_action_bar_embed_tabs = 2131427328;
			public const int default_title_indicator_selected_bold = 2131427329;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Color {
			
			public const int calendardaydefault = 2131230759;
			public const int calendardaypressed = 2131230761;
			public const int calendardayselected = 2131230760;
			public const int calendardaywithitem = 2131230762;
			public const int com_facebook_blue = 2131230727;
			public const int com_facebook_loginview_text_color = 2131230731;
			public const int com_facebook_usersettingsfragment_connected_shadow_color = 2131230729;
			public const int com_facebook_usersettingsfragment_connected_text_color = 2131230728;
			public const int com_facebook_usersettingsfragment_not_connected_text_color = 2131230730;
			public const int cookmode_item_backoff = 2131230780;
			public const int cookmode_item_backon = 2131230781;
			public const int cookmodebackground = 2131230779;
			public const int default_pressed_bg = 2131230734;
			public const int default_title_indicator_footer_color = 2131230796;
			public const int default_title_indicator_selected_color = 2131230797;
			public const int default_title_indicator_text_color = 2131230798;
			public const int dialogbuttonbackgroundoff = 2131230769;
			public const int dialogbuttonbackgroundon = 2131230770;
			public const int dialogbuttontextoff = 2131230773;
			public const int dialogbuttontexton = 2131230774;
			public const int dialogcanceltextoff = 2131230771;
			public const int dialogcanceltexton = 2131230772;
			public const int dialogtogglebuttonactive = 2131230776;
			public const int dialogtogglebuttoninactive = 2131230775;
			public const int linktext = 2131230739;
			public const int linktextactive = 2131230740;
			public const int linktextcolors = 2131230799;
			public const int listitemtext = 2131230800;
			public const int marketviewerbackground = 2131230784;
			public const int modalActionButtonTextColor = 2131230756;
			public const int modalBackground = 2131230755;
			public const int modalBackgroundOverlayColor = 2131230754;
			public const int nookDialogBackground = 2131230765;
			public const int notification_action_color_filter = 2131230723;
			public const int notification_icon_bg_color = 2131230724;
			public const int notification_material_background_media_default_color = 2131230720;
			public const int pepperDialogBackground = 2131230766;
			public const int pepperDialogTitleBackgroundColor = 2131230767;
			public const int pepperDialogTitleColor = 2131230768;
			public const int plannerdaymealbackgroundoff = 2131230777;
			public const int plannerdaymealbackgroundon = 2131230778;
			public const int primary_text_default_material_dark = 2131230721;
			public const int recipedetailbackground = 2131230750;
			public const int recipedetailinfobox = 2131230738;
			public const int recipedetailmetadatabackground = 2131230752;
			public const int recipedetailmetadatatextcolor = 2131230753;
			public const int recipedetailtextcolor = 2131230751;
			public const int recipegridactivebackground = 2131230733;
			public const int recipegridbackground = 2131230732;
			public const int recipelistactivebackground = 2131230746;
			public const int recipelistbackground = 2131230745;
			public const int recipelistselectbackground = 2131230747;
			public const int recipelistselecttext = 2131230749;
			public const int recipelisttextcolor = 2131230748;
			public const int ripple_material_light = 2131230725;
			public const int scalerButtonText = 2131230785;
			public const int scalerButtonTextSelected = 2131230786;
			public const int secondary_text_default_material_dark = 2131230722;
			public const int secondary_text_default_material_light = 2131230726;
			public const int settingsbuttonbackgroundoff = 2131230782;
			public const int settingsbuttonbackgroundon = 2131230783;
			public const int shopping_unsortedtext = 2131230801;
			public const int shoppinglistheaderbackground = 2131230757;
			public const int shoppinglistheaderbackgroundactive = 2131230758;
			public const int tabBackground = 2131230787;
			public const int tab_selected = 2131230735;
			public const int tab_selected_focused = 2131230736;
			public const int tablet_nav_divider = 2131230737;
			public const int topnavigationbuttoncolor = 2131230763;
			public const int topnavigationbuttoncolorpressed = 2131230764;
			public const int unsortedshoppingitemactivebackground = 2131230744;
			public const int unsortedshoppingitembackground = 2131230743;
			public const int unsortedtext = 2131230741;
			public const int unsortedtextactive = 2131230742;
			public const int vpi__background_holo_dark = 2131230788;
			public const int vpi__background_holo_light = 2131230789;
			public const int vpi__bright_foreground_disabled_holo_dark = 2131230792;
			public const int vpi__bright_foreground_disabled_holo_light = 2131230793;
			public const int vpi__bright_foreground_holo_dark = 2131230790;
			public const int vpi__bright_foreground_holo_light = 2131230791;
			public const int vpi__bright_foreground_inverse_holo_dark = 2131230794;
			public const int vpi__bright_foreground_inverse_holo_light = 2131230795;
			public const int vpi__dark_theme = 2131230802;
			public const int burntOrange2 = 2131230803;
			public const int butter5 = 2131230804;
			public const int cookPopupGreen = 2131230805;
			public const int listbg = 2131230806;
			public const int listview_background = 2131230807;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Dimension {
			
			public const int com_facebook_loginview_height = 2131492891;
			public const int com_facebook_loginview_padding_bottom = 2131492889;
			public const int com_facebook_loginview_padding_left = 2131492886;
			public const int com_facebook_loginview_padding_right = 2131492887;
			public const int com_facebook_loginview_padding_top = 2131492888;
			public const int com_facebook_loginview_text_size = 2131492892;
			public const int com_facebook_loginview_width = 2131492890;
			public const int com_facebook_profilepictureview_preset_size_large = 2131492895;
			public const int com_facebook_profilepictureview_preset_size_normal = 2131492894;
			public const int com_facebook_profilepictureview_preset_size_small = 2131492893;
			public const int com_facebook_usersettingsfragment_profile_picture_height = 2131492885;
			public const int com_facebook_usersettingsfragment_profile_picture_width = 2131492884;
			public const int compat_button_inset_horizontal_material = 2131492868;
			public const int compat_button_inset_vertical_material = 2131492869;
			public const int compat_button_padding_horizontal_material = 2131492870;
			public const int compat_button_padding_vertical_material = 2131492871;
			public const int compat_control_corner_material = 2131492872;
			public const int default_title_indicator_clip_padding = 2131492896;
			public const int default_title_indicator_footer_indicator_height = 2131492898;
			public const int default_title_indicator_footer_indicator_underline_padding = 2131492899;
			public const int default_title_indicator_footer_line_height = 2131492897;
			public const int default_title_indicator_footer_padding = 2131492900;
			public const int default_title_indicator_text_size = 2131492901;
			public const int default_title_indicator_title_padding = 2131492902;
			public const int default_title_indicator_top_padding = 2131492903;
			public const int notification_action_icon_size = 2131492873;
			public const int notification_action_text_size = 2131492874;
			public const int notification_big_circle_margin = 2131492875;
			public const int notification_content_margin_start = 2131492865;
			public const int notification_large_icon_height = 2131492876;
			public const int notification_large_icon_width = 2131492877;
			public const int notification_main_column_padding_top = 2131492866;
			public const int notification_media_narrow_margin = 2131492867;
			public const int notification_right_icon_size = 2131492878;
			public const int notification_right_side_padding_top = 2131492864;
			public const int notification_small_icon_background_padding = 2131492879;
			public const int notification_small_icon_size_as_large = 2131492880;
			public const int notification_subtext_size = 2131492881;
			public const int notification_top_pad = 2131492882;
			public const int notification_top_pad_large_text = 2131492883;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Drawable {
			
			public const int act1 = 2130837504;
			public const int act10 = 2130837505;
			public const int act11 = 2130837506;
			public const int act12 = 2130837507;
			public const int act2 = 2130837508;
			public const int act3 = 2130837509;
			public const int act4 = 2130837510;
			public const int act5 = 2130837511;
			public const int act6 = 2130837512;
			public const int act7 = 2130837513;
			public const int act8 = 2130837514;
			public const int act9 = 2130837515;
			public const int actindicator = 2130837516;
			public const int actionsheet_button = 2130837517;
			public const int actionsheet_cancel = 2130837518;
			public const int actionsheet_divider_dark = 2130837519;
			public const int add_button = 2130837520;
			public const int aisle_check_on = 2130837521;
			public const int arrow_back = 2130837522;
			public const int arrow_back_off_draw = 2130837523;
			public const int arrow_back_on = 2130837524;
			public const int arrow_back_on_draw = 2130837525;
			public const int arrow_next = 2130837526;
			public const int arrow_prev = 2130837527;
			public const int arrownext_background = 2130837528;
			public const int arrowprev_background = 2130837529;
			public const int back_button = 2130837530;
			public const int back_to_cook_but_bg = 2130837531;
			public const int btn_blue = 2130837532;
			public const int btn_dark = 2130837533;
			public const int btn_drawer_menus = 2130837534;
			public const int btn_drawer_menus_off = 2130837535;
			public const int btn_drawer_menus_on = 2130837536;
			public const int btn_drawer_menus_press = 2130837537;
			public const int btn_drawer_planner = 2130837538;
			public const int btn_drawer_planner_off = 2130837539;
			public const int btn_drawer_planner_on = 2130837540;
			public const int btn_drawer_planner_press = 2130837541;
			public const int btn_drawer_recipes = 2130837542;
			public const int btn_drawer_recipes_off = 2130837543;
			public const int btn_drawer_recipes_on = 2130837544;
			public const int btn_drawer_recipes_press = 2130837545;
			public const int btn_drawer_settings = 2130837546;
			public const int btn_drawer_settings_off = 2130837547;
			public const int btn_drawer_settings_on = 2130837548;
			public const int btn_drawer_settings_press = 2130837549;
			public const int btn_drawer_shopping = 2130837550;
			public const int btn_drawer_shopping_off = 2130837551;
			public const int btn_drawer_shopping_on = 2130837552;
			public const int btn_drawer_shopping_press = 2130837553;
			public const int btn_icn_clear = 2130837554;
			public const int btn_icn_grid_view = 2130837555;
			public const int btn_icn_list_view = 2130837556;
			public const int btn_register = 2130837557;
			public const int btn_register_off = 2130837558;
			public const int btn_register_on = 2130837559;
			public const int calendardaybackground = 2130837560;
			public const int calendardaywithitembackground = 2130837561;
			public const int check_off = 2130837562;
			public const int check_on = 2130837563;
			public const int clear_icon = 2130837564;
			public const int clear_icon_active = 2130837565;
			public const int com_facebook_button_check = 2130837566;
			public const int com_facebook_button_check_off = 2130837567;
			public const int com_facebook_button_check_on = 2130837568;
			public const int com_facebook_button_grey_focused = 2130837569;
			public const int com_facebook_button_grey_normal = 2130837570;
			public const int com_facebook_button_grey_pressed = 2130837571;
			public const int com_facebook_close = 2130837572;
			public const int com_facebook_icon = 2130837573;
			public const int com_facebook_list_divider = 2130837574;
			public const int com_facebook_list_section_header_background = 2130837575;
			public const int com_facebook_loginbutton_blue = 2130837576;
			public const int com_facebook_loginbutton_blue_focused = 2130837577;
			public const int com_facebook_loginbutton_blue_normal = 2130837578;
			public const int com_facebook_loginbutton_blue_pressed = 2130837579;
			public const int com_facebook_loginbutton_silver = 2130837580;
			public const int com_facebook_logo = 2130837581;
			public const int com_facebook_picker_item_background = 2130837582;
			public const int com_facebook_picker_list_focused = 2130837583;
			public const int com_facebook_picker_list_longpressed = 2130837584;
			public const int com_facebook_picker_list_pressed = 2130837585;
			public const int com_facebook_picker_list_selector = 2130837586;
			public const int com_facebook_picker_list_selector_background_transition = 2130837587;
			public const int com_facebook_picker_list_selector_disabled = 2130837588;
			public const int com_facebook_picker_top_button = 2130837589;
			public const int com_facebook_place_default_icon = 2130837590;
			public const int com_facebook_profile_default_icon = 2130837591;
			public const int com_facebook_profile_picture_blank_portrait = 2130837592;
			public const int com_facebook_profile_picture_blank_square = 2130837593;
			public const int com_facebook_top_background = 2130837594;
			public const int com_facebook_top_button = 2130837595;
			public const int com_facebook_usersettingsfragment_background_gradient = 2130837596;
			public const int cook_corner = 2130837597;
			public const int cook_corner_on = 2130837598;
			public const int cookmode_item_back = 2130837599;
			public const int default_img_but_bg = 2130837600;
			public const int dialog_buttonback = 2130837601;
			public const int dialog_buttontext = 2130837602;
			public const int dotteddiv_dark = 2130837603;
			public const int dotteddiv_light = 2130837604;
			public const int down_arrow = 2130837605;
			public const int drawer_shadow = 2130837606;
			public const int editbox_background_normal = 2130837607;
			public const int editbox_shopping_background_normal = 2130837608;
			public const int editrecipe_topnavtab = 2130837609;
			public const int facebook_btn_join_large = 2130837610;
			public const int facebook_btn_join_small = 2130837611;
			public const int facebook_btn_signin_large = 2130837612;
			public const int facebook_btn_signin_small = 2130837613;
			public const int facebook_join_large = 2130837614;
			public const int facebook_join_large_active = 2130837615;
			public const int facebook_join_small = 2130837616;
			public const int facebook_join_small_active = 2130837617;
			public const int facebook_signin_large = 2130837618;
			public const int facebook_signin_large_active = 2130837619;
			public const int facebook_signin_small = 2130837620;
			public const int facebook_signin_small_active = 2130837621;
			public const int filterbar_shadow = 2130837622;
			public const int griditembackground = 2130837623;
			public const int hdr_menus = 2130837624;
			public const int hdr_planner = 2130837625;
			public const int hdr_recipes = 2130837626;
			public const int hdr_shopping = 2130837627;
			public const int ic_action_new = 2130837628;
			public const int ic_action_settings = 2130837629;
			public const int ic_action_view_as_grid = 2130837630;
			public const int ic_action_view_as_list = 2130837631;
			public const int ic_drawer = 2130837632;
			public const int icn_grid = 2130837633;
			public const int icn_grid_selected = 2130837634;
			public const int icn_list = 2130837635;
			public const int icn_list_selected = 2130837636;
			public const int icn_menus = 2130837637;
			public const int icn_planner = 2130837638;
			public const int icn_recipes = 2130837639;
			public const int icn_shopping = 2130837640;
			public const int Icon = 2130837641;
			public const int listitembackground = 2130837642;
			public const int listitemhilitebackground = 2130837643;
			public const int listitemselectbackground = 2130837644;
			public const int login_btn_signin = 2130837645;
			public const int login_btn_signin_off = 2130837646;
			public const int login_btn_signin_on = 2130837647;
			public const int login_email = 2130837648;
			public const int login_password = 2130837649;
			public const int market_background = 2130837650;
			public const int market_backgroundtile = 2130837651;
			public const int market_off = 2130837652;
			public const int market_on = 2130837653;
			public const int market_rating_bar_small = 2130837654;
			public const int market_topbarbackground = 2130837655;
			public const int market_topbarbacktile = 2130837656;
			public const int market_topbarbutton = 2130837657;
			public const int market_topbarbuttontext = 2130837658;
			public const int market_topbartab = 2130837659;
			public const int marketRatingStarEmpty = 2130837660;
			public const int marketRatingStarFull = 2130837661;
			public const int markettile_background = 2130837662;
			public const int markettile_button = 2130837663;
			public const int menus_off = 2130837664;
			public const int modalaction_back = 2130837665;
			public const int modalaction_top = 2130837666;
			public const int modalactionbtn_off = 2130837667;
			public const int modalactionbtn_on = 2130837668;
			public const int navigationbuttoncolor = 2130837669;
			public const int newuser_logo = 2130837670;
			public const int notes_active = 2130837671;
			public const int notes_inactive = 2130837672;
			public const int notification_action_background = 2130837673;
			public const int notification_bg = 2130837674;
			public const int notification_bg_low = 2130837675;
			public const int notification_bg_low_normal = 2130837676;
			public const int notification_bg_low_pressed = 2130837677;
			public const int notification_bg_normal = 2130837678;
			public const int notification_bg_normal_pressed = 2130837679;
			public const int notification_icon_background = 2130837680;
			public const int notification_template_icon_bg = 2130837749;
			public const int notification_template_icon_low_bg = 2130837750;
			public const int notification_tile_bg = 2130837681;
			public const int notify_panel_notification_icon_bg = 2130837682;
			public const int planner_daymeal_background = 2130837683;
			public const int planner_meal1 = 2130837684;
			public const int planner_meal2 = 2130837685;
			public const int planner_meal3 = 2130837686;
			public const int planner_off = 2130837687;
			public const int pp_logo_large = 2130837688;
			public const int pp_logo_small = 2130837689;
			public const int ratingstar_active = 2130837690;
			public const int ratingstar_inactive = 2130837691;
			public const int recipeimagebackground = 2130837692;
			public const int recipes_off = 2130837693;
			public const int register_confirm = 2130837694;
			public const int register_firstname = 2130837695;
			public const int register_lastname = 2130837696;
			public const int search_icon = 2130837697;
			public const int settings_buttonback = 2130837698;
			public const int settings_off = 2130837699;
			public const int settings_on = 2130837700;
			public const int share_icon = 2130837701;
			public const int shareicon_planner = 2130837702;
			public const int shareicon_shopping = 2130837703;
			public const int shopping_itemedit = 2130837704;
			public const int shopping_off = 2130837705;
			public const int shopping_unsortedtext = 2130837706;
			public const int shoppingcheck = 2130837707;
			public const int shoppingheader_back = 2130837708;
			public const int shoppingheadercomplete_back = 2130837709;
			public const int signin_btn = 2130837710;
			public const int sort_icon = 2130837711;
			public const int splash = 2130837712;
			public const int splash_holo = 2130837713;
			public const int subnavdialog_menutext = 2130837714;
			public const int subnavmenu_divider = 2130837715;
			public const int tab_indicator_ab = 2130837716;
			public const int tab_menus = 2130837717;
			public const int tab_menus_on = 2130837718;
			public const int tab_planner = 2130837719;
			public const int tab_planner_on = 2130837720;
			public const int tab_recipes = 2130837721;
			public const int tab_recipes_on = 2130837722;
			public const int tab_shopping = 2130837723;
			public const int tab_shopping_on = 2130837724;
			public const int tablet_search = 2130837725;
			public const int tablet_settings = 2130837726;
			public const int toggle_grid = 2130837727;
			public const int toggle_list = 2130837728;
			public const int toggle_view_left = 2130837729;
			public const int toggle_view_right = 2130837730;
			public const int topbutton_back = 2130837731;
			public const int topbutton_back_off = 2130837732;
			public const int topbutton_back_off_draw = 2130837733;
			public const int topbutton_back_on = 2130837734;
			public const int topbutton_back_on_draw = 2130837735;
			public const int topnav_button = 2130837736;
			public const int topnav_favbutton = 2130837737;
			public const int topnav_textbutton = 2130837738;
			public const int topnavbutton_selected = 2130837739;
			public const int unsortedshoppingitembackground = 2130837740;
			public const int up_arrow = 2130837741;
			public const int vpi__tab_indicator = 2130837742;
			public const int vpi__tab_selected_focused_holo = 2130837743;
			public const int vpi__tab_selected_holo = 2130837744;
			public const int vpi__tab_selected_pressed_holo = 2130837745;
			public const int vpi__tab_unselected_focused_holo = 2130837746;
			public const int vpi__tab_unselected_holo = 2130837747;
			public const int vpi__tab_unselected_pressed_holo = 2130837748;
			public const int NextArrow = 2130837751;
			public const int PreviousArrow = 2130837752;
			public const int arrow_down = 2130837753;
			public const int arrow_up = 2130837754;
			public const int bg_item = 2130837755;
			public const int bg_item_selected = 2130837756;
			public const int calendarCell = 2130837757;
			public const int divider_vertical = 2130837758;
			public const int event_calendarcell = 2130837759;
			public const int grid_view = 2130837760;
			public const int header_toggleslider_1 = 2130837761;
			public const int header_toggleslider_2 = 2130837762;
			public const int ic_action_search = 2130837763;
			public const int icon_menu = 2130837764;
			public const int icon_planner = 2130837765;
			public const int icon_recipe = 2130837766;
			public const int icon_shopping = 2130837767;
			public const int list_view = 2130837768;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Id {
			
			public const int DisplayImage = 2131558545;
			public const int DisplayTextLabel = 2131558546;
			public const int LoginMenu_Settings = 2131558713;
			public const int action0 = 2131558550;
			public const int action_container = 2131558547;
			public const int action_divider = 2131558554;
			public const int action_image = 2131558548;
			public const int action_text = 2131558549;
			public const int actions = 2131558564;
			public const int addButton = 2131558628;
			public const int addToMenuList = 2131558417;
			public const int addToMenuNoItems = 2131558418;
			public const int @async = 2131558405;
			public const int blocking = 2131558406;
			public const int btnMainMenuMenus = 2131558507;
			public const int btnMainMenuPlanner = 2131558508;
			public const int btnMainMenuRecipes = 2131558506;
			public const int btnMainMenuSettings = 2131558510;
			public const int btnMainMenuShopping = 2131558509;
			public const int cancelEditRecipe = 2131558471;
			public const int cancel_action = 2131558551;
			public const int chronometer = 2131558559;
			public const int clearFiltersButton = 2131558630;
			public const int clearIcon = 2131558632;
			public const int clearText = 2131558631;
			public const int com_facebook_login_activity_progress_bar = 2131558425;
			public const int com_facebook_picker_activity_circle = 2131558424;
			public const int com_facebook_picker_checkbox = 2131558427;
			public const int com_facebook_picker_checkbox_stub = 2131558431;
			public const int com_facebook_picker_divider = 2131558435;
			public const int com_facebook_picker_done_button = 2131558434;
			public const int com_facebook_picker_image = 2131558428;
			public const int com_facebook_picker_list_section_header = 2131558432;
			public const int com_facebook_picker_list_view = 2131558423;
			public const int com_facebook_picker_profile_pic_stub = 2131558429;
			public const int com_facebook_picker_row_activity_circle = 2131558426;
			public const int com_facebook_picker_title = 2131558430;
			public const int com_facebook_picker_title_bar = 2131558437;
			public const int com_facebook_picker_title_bar_stub = 2131558436;
			public const int com_facebook_picker_top_bar = 2131558433;
			public const int com_facebook_placepickerfragment_search_box_stub = 2131558438;
			public const int com_facebook_usersettingsfragment_login_button = 2131558443;
			public const int com_facebook_usersettingsfragment_logo_image = 2131558441;
			public const int com_facebook_usersettingsfragment_profile_name = 2131558442;
			public const int cookTopBar = 2131558444;
			public const int cookmode_back = 2131558445;
			public const int cookmode_finish = 2131558446;
			public const int cookmode_recipedetailcontainer = 2131558450;
			public const int cookmode_recipedetailtextitem = 2131558451;
			public const int cookmode_topscroll = 2131558448;
			public const int cookmode_topscroller = 2131558449;
			public const int cookmodeitem_overlaybutton = 2131558458;
			public const int cookmodeitem_overlaybuttonright = 2131558459;
			public const int cookmodeitem_textcontainer = 2131558454;
			public const int cookmodeitem_textdivider = 2131558456;
			public const int cookmodeitem_timer1 = 2131558455;
			public const int cookmodeitem_timer2 = 2131558457;
			public const int cookmodeitem_title = 2131558452;
			public const int cookmodeitem_titleButton = 2131558460;
			public const int cookmodeitem_topdivider = 2131558453;
			public const int dismissModifyPopupMenu = 2131558708;
			public const int divider1 = 2131558625;
			public const int divider2 = 2131558627;
			public const int editDeletePopupMenu = 2131558711;
			public const int editMenuCategories = 2131558464;
			public const int editMenuNotes = 2131558465;
			public const int editMenuTitleText = 2131558463;
			public const int editQuantityScroll = 2131558466;
			public const int editRecipeActiveTime = 2131558476;
			public const int editRecipeButtons = 2131558470;
			public const int editRecipeCategories = 2131558478;
			public const int editRecipeDescription = 2131558474;
			public const int editRecipeFavorite = 2131558482;
			public const int editRecipeImageButton = 2131558481;
			public const int editRecipeImageButtonText = 2131558480;
			public const int editRecipeImageContainer = 2131558479;
			public const int editRecipeIngredients = 2131558487;
			public const int editRecipeIngredientsHint = 2131558486;
			public const int editRecipeInstructions = 2131558489;
			public const int editRecipeInstructionsHint = 2131558488;
			public const int editRecipeNotes = 2131558485;
			public const int editRecipeSource = 2131558483;
			public const int editRecipeTitle = 2131558473;
			public const int editRecipeTotalTime = 2131558477;
			public const int editRecipeUrl = 2131558484;
			public const int editRecipeYield = 2131558475;
			public const int editTagCheck = 2131558491;
			public const int editTagText = 2131558490;
			public const int editTagsList = 2131558493;
			public const int editTagsNewTagText = 2131558492;
			public const int end_padder = 2131558566;
			public const int favoritesCheckbox = 2131558695;
			public const int filterBarShadow = 2131558635;
			public const int filterButton = 2131558626;
			public const int filterTextView = 2131558633;
			public const int filters_container = 2131558702;
			public const int filters_scroll = 2131558701;
			public const int forever = 2131558407;
			public const int fragmentContainer = 2131558500;
			public const int fwv_close = 2131558495;
			public const int fwv_container = 2131558496;
			public const int fwv_webview = 2131558497;
			public const int gridButton = 2131558621;
			public const int home_backToCookMode = 2131558501;
			public const int home_backToCookModeTimer = 2131558502;
			public const int icon = 2131558561;
			public const int icon_group = 2131558565;
			public const int indicator = 2131558468;
			public const int info = 2131558560;
			public const int infoDummyFocus = 2131558467;
			public const int italic = 2131558408;
			public const int large = 2131558410;
			public const int line1 = 2131558400;
			public const int line3 = 2131558401;
			public const int listButton = 2131558620;
			public const int loginPromptCancel = 2131558517;
			public const int loginPromptOk = 2131558518;
			public const int loginPromptPassword = 2131558516;
			public const int login_btnRegister = 2131558515;
			public const int login_btnSubmit = 2131558514;
			public const int login_error = 2131558511;
			public const int login_txtEmail = 2131558512;
			public const int login_txtPassword = 2131558513;
			public const int mainDrawer = 2131558498;
			public const int mainHomeContainer = 2131558499;
			public const int mainMenuContainer = 2131558505;
			public const int marketpurchase_itemimage = 2131558519;
			public const int marketstore_purchasebutton = 2131558524;
			public const int marketstore_storebutton = 2131558523;
			public const int marketstore_tileroot = 2131558525;
			public const int marketstoreitem_Button = 2131558530;
			public const int marketstoreitem_Rating = 2131558529;
			public const int marketstoreitem_Source = 2131558527;
			public const int marketstoreitem_Title = 2131558528;
			public const int marketstoreitem_thumbnail = 2131558526;
			public const int markettNavContainer = 2131558522;
			public const int marketviewer_close = 2131558532;
			public const int marketviewer_viewer = 2131558531;
			public const int media_actions = 2131558553;
			public const int menuDetailRecipes = 2131558535;
			public const int menuDetailTitle = 2131558533;
			public const int menuEditDummyFocus = 2131558462;
			public const int menuListDummyFocus = 2131558537;
			public const int menuListNoItems = 2131558540;
			public const int menuListView = 2131558539;
			public const int menuRecipesHed = 2131558534;
			public const int menuRecipesNoItems = 2131558536;
			public const int menu_add_text_item = 2131558727;
			public const int menu_add_to_menu = 2131558731;
			public const int menu_add_to_planner = 2131558715;
			public const int menu_add_to_shopping_list = 2131558716;
			public const int menu_clear_shopping = 2131558737;
			public const int menu_cook_now = 2131558720;
			public const int menu_create = 2131558726;
			public const int menu_delete = 2131558707;
			public const int menu_delete_menu = 2131558719;
			public const int menu_delete_recipe = 2131558732;
			public const int menu_dismiss = 2131558709;
			public const int menu_edit = 2131558712;
			public const int menu_edit_menu = 2131558717;
			public const int menu_edit_recipe = 2131558729;
			public const int menu_modify = 2131558710;
			public const int menu_move = 2131558725;
			public const int menu_move_unsorted = 2131558742;
			public const int menu_scale_recipe = 2131558728;
			public const int menu_share_recipe = 2131558730;
			public const int menusRoot = 2131558541;
			public const int menusSortByModified = 2131558723;
			public const int menusSortByTitle = 2131558722;
			public const int menusSortMenu = 2131558721;
			public const int moveDeletePopupMenu = 2131558724;
			public const int moveToAisleList = 2131558544;
			public const int navSpinner = 2131558461;
			public const int newMenuText = 2131558538;
			public const int normal = 2131558409;
			public const int notification_background = 2131558563;
			public const int notification_main_column = 2131558556;
			public const int notification_main_column_container = 2131558555;
			public const int options_recipe_gridlist = 2131558733;
			public const int options_search = 2131558714;
			public const int options_sort = 2131558718;
			public const int pager = 2131558469;
			public const int picker_subtitle = 2131558440;
			public const int plannerCalendar = 2131558575;
			public const int plannerContainer = 2131558574;
			public const int plannerDatePicker = 2131558419;
			public const int plannerDayMealDummyFocus = 2131558567;
			public const int plannerList = 2131558576;
			public const int plannerMeal1 = 2131558414;
			public const int plannerMeal2 = 2131558415;
			public const int plannerMeal3 = 2131558416;
			public const int plannerMealRowEvening = 2131558590;
			public const int plannerMealRowMidDay = 2131558589;
			public const int plannerMealRowMorning = 2131558588;
			public const int plannerMealsContainer = 2131558586;
			public const int plannerMealsLayoutContainer = 2131558582;
			public const int plannerModDatePicker = 2131558542;
			public const int plannerModMealPicker = 2131558543;
			public const int plannerNavTopContainer = 2131558577;
			public const int plannerNavTopToday = 2131558581;
			public const int plannerNavTopWeekNext = 2131558580;
			public const int plannerNavTopWeekPrev = 2131558578;
			public const int plannerNavTopWeekRange = 2131558579;
			public const int plannerSideMealHeader1 = 2131558583;
			public const int plannerSideMealHeader2 = 2131558584;
			public const int plannerSideMealHeader3 = 2131558585;
			public const int plannerTextEdit = 2131558412;
			public const int plannerTime1 = 2131558420;
			public const int plannerTime2 = 2131558421;
			public const int plannerTime3 = 2131558422;
			public const int plannerTimePicker = 2131558413;
			public const int plannerWeekHeaders = 2131558587;
			public const int plannerdaymealdetail_additem = 2131558568;
			public const int plannerdaymealdetail_additembtn = 2131558569;
			public const int plannerdaymealdetail_items = 2131558570;
			public const int plannerdaymealdetail_noitems = 2131558571;
			public const int plannerdaymealdetailitem_delete = 2131558573;
			public const int plannerdaymealdetailitem_text = 2131558572;
			public const int recipeDetailActiveTime = 2131558608;
			public const int recipeDetailActiveTimeContainer = 2131558607;
			public const int recipeDetailDescription = 2131558600;
			public const int recipeDetailDirectionContainer = 2131558593;
			public const int recipeDetailDirectionTable = 2131558594;
			public const int recipeDetailImage = 2131558601;
			public const int recipeDetailIngredientContainer = 2131558591;
			public const int recipeDetailIngredientTable = 2131558592;
			public const int recipeDetailMetadataContainer = 2131558602;
			public const int recipeDetailNoteContainer = 2131558595;
			public const int recipeDetailNoteText = 2131558596;
			public const int recipeDetailRoot = 2131558599;
			public const int recipeDetailScroller = 2131558598;
			public const int recipeDetailSource = 2131558604;
			public const int recipeDetailSourceContainer = 2131558603;
			public const int recipeDetailTags = 2131558612;
			public const int recipeDetailTagsContainer = 2131558611;
			public const int recipeDetailTitle = 2131558597;
			public const int recipeDetailTotalTime = 2131558610;
			public const int recipeDetailTotalTimeContainer = 2131558609;
			public const int recipeDetailYield = 2131558606;
			public const int recipeDetailYieldContainer = 2131558605;
			public const int recipeGridItemImage = 2131558613;
			public const int recipeGridItemSource = 2131558614;
			public const int recipeGridItemText = 2131558615;
			public const int recipeGridView = 2131558634;
			public const int recipeListItemImage = 2131558636;
			public const int recipeListItemSource = 2131558520;
			public const int recipeListItemTags = 2131558637;
			public const int recipeListItemText = 2131558521;
			public const int recipeListNoItems = 2131558617;
			public const int recipeListView = 2131558616;
			public const int recipesFilterBar = 2131558629;
			public const int recipesOptionsBar = 2131558618;
			public const int register_btnLogin = 2131558653;
			public const int register_btnSubmit = 2131558652;
			public const int register_error = 2131558646;
			public const int register_txtEmail = 2131558649;
			public const int register_txtFirstName = 2131558647;
			public const int register_txtLastName = 2131558648;
			public const int register_txtPassword = 2131558650;
			public const int register_txtPasswordConfirm = 2131558651;
			public const int right_icon = 2131558562;
			public const int right_side = 2131558557;
			public const int saveEditRecipe = 2131558472;
			public const int scaleButton1 = 2131558638;
			public const int scaleButton2 = 2131558639;
			public const int scaleButton3 = 2131558640;
			public const int scaleButton4 = 2131558641;
			public const int scaleButton5 = 2131558642;
			public const int scaleButton6 = 2131558643;
			public const int scaleButton7 = 2131558644;
			public const int scalerSeekBar = 2131558645;
			public const int searchResultsListView = 2131558654;
			public const int searchResultsNoItems = 2131558655;
			public const int search_box = 2131558439;
			public const int settimer_10min = 2131558668;
			public const int settimer_10min_old = 2131558661;
			public const int settimer_15min = 2131558669;
			public const int settimer_15min_old = 2131558662;
			public const int settimer_30min = 2131558670;
			public const int settimer_30min_old = 2131558663;
			public const int settimer_5min = 2131558667;
			public const int settimer_5min_old = 2131558660;
			public const int settimer_dismiss = 2131558665;
			public const int settimer_hourslabel = 2131558657;
			public const int settimer_labelcontainer = 2131558656;
			public const int settimer_quicklist = 2131558659;
			public const int settimer_settimer = 2131558664;
			public const int settimer_timepicker = 2131558666;
			public const int settimer_timepicker_old = 2131558658;
			public const int settings_errorreport = 2131558673;
			public const int settings_logout = 2131558676;
			public const int settings_root = 2131558671;
			public const int settings_syncnow = 2131558672;
			public const int settings_user = 2131558674;
			public const int settings_version = 2131558675;
			public const int shopSortMenu = 2131558738;
			public const int shoppingAisleCheck = 2131558690;
			public const int shoppingAisleText = 2131558689;
			public const int shoppingDummyFocus = 2131558678;
			public const int shoppingHeaderTitle = 2131558688;
			public const int shoppingItemCheck = 2131558685;
			public const int shoppingItemEdit = 2131558687;
			public const int shoppingItemText = 2131558686;
			public const int shoppingListNoItems = 2131558682;
			public const int shoppingNewItemText = 2131558679;
			public const int shoppingPopupDeleteItem = 2131558735;
			public const int shoppingPopupEditItem = 2131558734;
			public const int shoppingPopupMoveItem = 2131558736;
			public const int shoppingRoot = 2131558677;
			public const int shoppingSortedItems = 2131558681;
			public const int shoppingUnsortedItemActivity = 2131558692;
			public const int shoppingUnsortedItemText = 2131558691;
			public const int shoppingUnsortedItems = 2131558680;
			public const int shoppingUnsortedItemsEmpty = 2131558684;
			public const int shoppingUnsortedLabel = 2131558683;
			public const int singleItemContainer = 2131558447;
			public const int small = 2131558411;
			public const int sort0 = 2131558703;
			public const int sort1 = 2131558704;
			public const int sort2 = 2131558705;
			public const int sort3 = 2131558706;
			public const int sortArrow = 2131558624;
			public const int sortButton = 2131558622;
			public const int sortByAisle = 2131558739;
			public const int sortByRecipe = 2131558740;
			public const int sortText = 2131558623;
			public const int sort_filter_scroll = 2131558693;
			public const int sort_list_container = 2131558694;
			public const int source_list_container = 2131558697;
			public const int status_bar_latest_event_content = 2131558552;
			public const int syncFragment = 2131558503;
			public const int syncStatusText = 2131558698;
			public const int tabTitle = 2131558699;
			public const int tag_list_container = 2131558696;
			public const int testButton = 2131558504;
			public const int text = 2131558402;
			public const int text2 = 2131558403;
			public const int textView1 = 2131558494;
			public const int time = 2131558558;
			public const int title = 2131558404;
			public const int toggleIndicator = 2131558619;
			public const int top_divider = 2131558700;
			public const int unsortedItemPopupMenu = 2131558741;
			public const int AtoZButton = 2131558743;
			public const int CookModeItem_Divider = 2131558744;
			public const int CookModeItem_LeftButton = 2131558745;
			public const int CookModeItem_TextContainer = 2131558746;
			public const int CookModeItem_TextDivider = 2131558747;
			public const int CookModeItem_Timer1 = 2131558748;
			public const int CookModeItem_Timer2 = 2131558749;
			public const int CookModeItem_TimerPopup_Dismiss = 2131558750;
			public const int CookModeItem_TimerPopup_Modify = 2131558751;
			public const int CookModeItem_Title = 2131558752;
			public const int CookModeItem_TopButton = 2131558753;
			public const int CookModeItem_TopRightButton = 2131558754;
			public const int FavoriteCheckBox = 2131558755;
			public const int LoginActivity_Email = 2131558756;
			public const int LoginActivity_Error = 2131558757;
			public const int LoginActivity_Password = 2131558758;
			public const int LoginActivity_RegisterButton = 2131558759;
			public const int LoginActivity_Submit = 2131558760;
			public const int PlannerDayMealDetail_AddButton = 2131558761;
			public const int PlannerDayMealDetail_AddEditText = 2131558762;
			public const int PlannerDayMealDetail_Items = 2131558763;
			public const int PlannerDayMealDetail_NoItems = 2131558764;
			public const int RatingButton = 2131558765;
			public const int RecentFirstButton = 2131558766;
			public const int RecentlyCookedButton = 2131558767;
			public const int RecipeDetailScroll = 2131558768;
			public const int RecipeGridCellView_image = 2131558769;
			public const int RecipeListCellView_imageView = 2131558770;
			public const int SortFilterDialogFavoritesCheckBox = 2131558771;
			public const int SortFilterDialogListContainer = 2131558772;
			public const int SortFilterDialogSourcesContainer = 2131558773;
			public const int SortFilterDialogTagsContainer = 2131558774;
			public const int SourceListContainer = 2131558775;
			public const int TagFilterTitle = 2131558776;
			public const int TagListContainer = 2131558777;
			public const int action_delete_shopping_item = 2131558778;
			public const int action_delete_unsorted_item = 2131558779;
			public const int action_edit_note = 2131558780;
			public const int action_edit_shopping_item = 2131558781;
			public const int action_move = 2131558782;
			public const int action_move_unsorted_item = 2131558783;
			public const int action_remove = 2131558784;
			public const int action_send_shopping_item = 2131558785;
			public const int action_sort = 2131558786;
			public const int action_sort_by_recipe = 2131558787;
			public const int action_sort_merged = 2131558788;
			public const int btnCategorize = 2131558789;
			public const int btnImage = 2131558790;
			public const int btn_register_cancel = 2131558791;
			public const int btn_register_signup = 2131558792;
			public const int buttonDouble = 2131558793;
			public const int buttonHsingle = 2131558794;
			public const int buttonQsingle = 2131558795;
			public const int buttonQuad = 2131558796;
			public const int buttonSingle = 2131558797;
			public const int buttonTriple = 2131558798;
			public const int buttonTsingle = 2131558799;
			public const int cancel_button = 2131558800;
			public const int chkRecipeFavorite = 2131558801;
			public const int clear_filter_layout = 2131558802;
			public const int cmExitButton = 2131558803;
			public const int cmScrollerContainer = 2131558804;
			public const int cmScrollerHost = 2131558805;
			public const int cmSingleItemContainer = 2131558806;
			public const int cmTextItem = 2131558807;
			public const int cmTextItemRecipeContainer = 2131558808;
			public const int cook_mode_button = 2131558809;
			public const int cook_mode_button_timer = 2131558810;
			public const int cook_mode_divider = 2131558811;
			public const int datePicker = 2131558812;
			public const int editTextBox = 2131558813;
			public const int editTextEditTag = 2131558814;
			public const int item_home_add = 2131558815;
			public const int item_home_add_to_shopping = 2131558816;
			public const int item_home_clear_shopping = 2131558817;
			public const int item_home_cook_now = 2131558818;
			public const int item_home_delete = 2131558819;
			public const int item_home_delete_menu = 2131558820;
			public const int item_home_edit = 2131558821;
			public const int item_home_edit_menu = 2131558822;
			public const int item_home_grid_view = 2131558823;
			public const int item_home_menu = 2131558824;
			public const int item_home_menu_add = 2131558825;
			public const int item_home_planner_text = 2131558826;
			public const int item_home_scale = 2131558827;
			public const int item_home_search = 2131558828;
			public const int item_home_share = 2131558829;
			public const int item_home_sort = 2131558830;
			public const int listMenus = 2131558831;
			public const int listRecipes = 2131558832;
			public const int login_prompt_cancel = 2131558833;
			public const int login_prompt_ok = 2131558834;
			public const int login_prompt_password = 2131558835;
			public const int main_content = 2131558836;
			public const int main_content_container = 2131558837;
			public const int main_drawer = 2131558838;
			public const int main_menu = 2131558839;
			public const int main_menu_menus = 2131558840;
			public const int main_menu_planner = 2131558841;
			public const int main_menu_recipes = 2131558842;
			public const int main_menu_settings = 2131558843;
			public const int main_menu_shopping = 2131558844;
			public const int main_test_button = 2131558845;
			public const int mealOption1 = 2131558846;
			public const int mealOption2 = 2131558847;
			public const int mealOption3 = 2131558848;
			public const int mealOptions = 2131558849;
			public const int menuNotes = 2131558850;
			public const int menuSort = 2131558851;
			public const int menuTags = 2131558852;
			public const int menuTitle = 2131558853;
			public const int menus = 2131558854;
			public const int mnuAtoZ = 2131558855;
			public const int mnuRecent = 2131558856;
			public const int navigation_spinner_icon = 2131558857;
			public const int navigation_spinner_text = 2131558858;
			public const int noItems = 2131558859;
			public const int noRecipes = 2131558860;
			public const int planner_calendarview = 2131558861;
			public const int planner_current_week_btn = 2131558862;
			public const int planner_day_items = 2131558863;
			public const int planner_meals_header = 2131558864;
			public const int planner_next_week_btn = 2131558865;
			public const int planner_prev_week_btn = 2131558866;
			public const int planner_week_breakfast_row = 2131558867;
			public const int planner_week_dinner_row = 2131558868;
			public const int planner_week_lunch_row = 2131558869;
			public const int planner_week_meals_container = 2131558870;
			public const int planner_week_range_text = 2131558871;
			public const int rate_feedback_checkbox = 2131558872;
			public const int rd_activetime = 2131558873;
			public const int rd_activetimecontainer = 2131558874;
			public const int rd_description = 2131558875;
			public const int rd_directionscontainer = 2131558876;
			public const int rd_directiontable = 2131558877;
			public const int rd_ingredientscontainer = 2131558878;
			public const int rd_ingredienttable = 2131558879;
			public const int rd_metadatacontainer = 2131558880;
			public const int rd_note = 2131558881;
			public const int rd_notecontainer = 2131558882;
			public const int rd_root = 2131558883;
			public const int rd_sourcecontainer = 2131558884;
			public const int rd_sourcetext = 2131558885;
			public const int rd_tags = 2131558886;
			public const int rd_tagscontainer = 2131558887;
			public const int rd_thumbnail = 2131558888;
			public const int rd_title = 2131558889;
			public const int rd_totaltime = 2131558890;
			public const int rd_totaltimecontainer = 2131558891;
			public const int rd_yield = 2131558892;
			public const int rd_yieldcontainer = 2131558893;
			public const int recipeHint = 2131558894;
			public const int recipelist_add = 2131558895;
			public const int recipelist_gridbutton = 2131558896;
			public const int recipelist_gridview = 2131558897;
			public const int recipelist_header = 2131558898;
			public const int recipelist_header_sortarrow = 2131558899;
			public const int recipelist_header_sortdirection = 2131558900;
			public const int recipelist_listbutton = 2131558901;
			public const int recipelist_listview = 2131558902;
			public const int recipelist_noitems = 2131558903;
			public const int recipelist_toggle_indicator = 2131558904;
			public const int recipes = 2131558905;
			public const int root = 2131558906;
			public const int save_button = 2131558907;
			public const int scrollView = 2131558908;
			public const int search = 2131558909;
			public const int search_are_results_list = 2131558910;
			public const int search_are_results_noresults = 2131558911;
			public const int settings = 2131558912;
			public const int settings_button_area = 2131558913;
			public const int settings_login = 2131558914;
			public const int settings_reporterror = 2131558915;
			public const int settings_sync = 2131558916;
			public const int shopping_dummy_focus = 2131558917;
			public const int shopping_item_quantity = 2131558918;
			public const int shopping_item_text = 2131558919;
			public const int shopping_list = 2131558920;
			public const int shopping_list_label = 2131558921;
			public const int shopping_new_item = 2131558922;
			public const int shopping_no_items = 2131558923;
			public const int shopping_unsorted_list = 2131558924;
			public const int shopping_unsorted_list_empty = 2131558925;
			public const int syncTextView = 2131558926;
			public const int sync_progress = 2131558927;
			public const int tagList = 2131558928;
			public const int terms_dialog_closebutton = 2131558929;
			public const int timer10 = 2131558930;
			public const int timer15 = 2131558931;
			public const int timer30 = 2131558932;
			public const int timer5 = 2131558933;
			public const int timerPicker = 2131558934;
			public const int title_indicator = 2131558935;
			public const int txtActiveTime = 2131558936;
			public const int txtAdd = 2131558937;
			public const int txtDirections = 2131558938;
			public const int txtIngredients = 2131558939;
			public const int txtRecipeDescription = 2131558940;
			public const int txtRecipeImageText = 2131558941;
			public const int txtRecipeNote = 2131558942;
			public const int txtRecipeSource = 2131558943;
			public const int txtRecipeTitle = 2131558944;
			public const int txtRecipeUrl = 2131558945;
			public const int txtRecipeYield = 2131558946;
			public const int txtTitle = 2131558947;
			public const int txtTotalTime = 2131558948;
			public const int txt_register_confirm = 2131558949;
			public const int txt_register_email = 2131558950;
			public const int txt_register_error_msg = 2131558951;
			public const int txt_register_firstname = 2131558952;
			public const int txt_register_lastname = 2131558953;
			public const int txt_register_password = 2131558954;
			public const int webview = 2131558955;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Integer {
			
			public const int cancel_button_image_alpha = 2131296256;
			public const int default_title_indicator_footer_indicator_style = 2131296258;
			public const int status_bar_notification_info_maxnum = 2131296257;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Layout {
			
			public const int AddTextToPlanner = 2130903040;
			public const int AddToMenu = 2130903041;
			public const int AddToMenuListItem = 2130903042;
			public const int AddToPlanner = 2130903043;
			public const int com_facebook_friendpickerfragment = 2130903044;
			public const int com_facebook_login_activity_layout = 2130903045;
			public const int com_facebook_picker_activity_circle_row = 2130903046;
			public const int com_facebook_picker_checkbox = 2130903047;
			public const int com_facebook_picker_image = 2130903048;
			public const int com_facebook_picker_list_row = 2130903049;
			public const int com_facebook_picker_list_section_header = 2130903050;
			public const int com_facebook_picker_search_box = 2130903051;
			public const int com_facebook_picker_title_bar = 2130903052;
			public const int com_facebook_picker_title_bar_stub = 2130903053;
			public const int com_facebook_placepickerfragment = 2130903054;
			public const int com_facebook_placepickerfragment_list_row = 2130903055;
			public const int com_facebook_usersettingsfragment = 2130903056;
			public const int CookModeHolo = 2130903057;
			public const int CookModeItemHolo = 2130903058;
			public const int CustomActionBar = 2130903059;
			public const int EditMenuHolo = 2130903060;
			public const int EditQuantity = 2130903061;
			public const int EditRecipeHolo = 2130903062;
			public const int EditRecipeInfo = 2130903063;
			public const int EditRecipeIngredients = 2130903064;
			public const int EditRecipeInstructions = 2130903065;
			public const int edittagrow = 2130903066;
			public const int EditTagsHolo = 2130903067;
			public const int EmptyLayout = 2130903068;
			public const int fullwebview = 2130903069;
			public const int Home = 2130903070;
			public const int LoginHolo = 2130903071;
			public const int loginprompt = 2130903072;
			public const int marketpurchaselistitem = 2130903073;
			public const int marketstore = 2130903074;
			public const int marketstoreitemtile = 2130903075;
			public const int marketviewer = 2130903076;
			public const int MenuDetailHolo = 2130903077;
			public const int MenuListItem = 2130903078;
			public const int menurecipeitem = 2130903079;
			public const int MenusHolo = 2130903080;
			public const int ModifyPlannerItem = 2130903081;
			public const int MoveShoppingItem = 2130903082;
			public const int NavSpinnerItem = 2130903083;
			public const int NavSpinnerTopItem = 2130903084;
			public const int notification_action = 2130903085;
			public const int notification_action_tombstone = 2130903086;
			public const int notification_media_action = 2130903087;
			public const int notification_media_cancel_action = 2130903088;
			public const int notification_template_big_media = 2130903089;
			public const int notification_template_big_media_custom = 2130903090;
			public const int notification_template_big_media_narrow = 2130903091;
			public const int notification_template_big_media_narrow_custom = 2130903092;
			public const int notification_template_custom_big = 2130903093;
			public const int notification_template_icon_group = 2130903094;
			public const int notification_template_lines_media = 2130903095;
			public const int notification_template_media = 2130903096;
			public const int notification_template_media_custom = 2130903097;
			public const int notification_template_part_chronometer = 2130903098;
			public const int notification_template_part_time = 2130903099;
			public const int planner_dayheader = 2130903100;
			public const int planner_daymeal = 2130903101;
			public const int PlannerDayMealDetail = 2130903102;
			public const int PlannerDayMealDetailItem = 2130903103;
			public const int PlannerHolo = 2130903104;
			public const int plannerlistitem = 2130903105;
			public const int RecipeDetailBodyHolo = 2130903106;
			public const int RecipeDetailCookModeBody = 2130903107;
			public const int RecipeDetailHolo = 2130903108;
			public const int RecipeGridItem = 2130903109;
			public const int RecipeListHolo = 2130903110;
			public const int RecipeListItem = 2130903111;
			public const int RecipeScaler = 2130903112;
			public const int RegisterHolo = 2130903113;
			public const int SearchResultsHolo = 2130903114;
			public const int SearchResultsItemHolo = 2130903115;
			public const int settimer = 2130903116;
			public const int SetTimerHolo = 2130903117;
			public const int settings = 2130903118;
			public const int shopping_edititembutton = 2130903119;
			public const int ShoppingHolo = 2130903120;
			public const int ShoppingListRow = 2130903121;
			public const int ShoppingListRowHeader = 2130903122;
			public const int ShoppingListSelectAisleRow = 2130903123;
			public const int ShoppingListUnsortedRow = 2130903124;
			public const int SortFilter = 2130903125;
			public const int SyncMessage = 2130903126;
			public const int TabbedActionBar = 2130903127;
			public const int TabletFilter = 2130903128;
			public const int TabletSort = 2130903129;
			public const int vpi__tab = 2130903130;
			public const int AddTextToPlannerDialog = 2130903131;
			public const int AddToMenuDialog = 2130903132;
			public const int AddToPlannerDateView = 2130903133;
			public const int Dialog_PlannerDayMealDetail = 2130903134;
			public const int MenuDetail = 2130903135;
			public const int MenuEditView = 2130903136;
			public const int MenuItem = 2130903137;
			public const int ModifyPlannerItemDialog = 2130903138;
			public const int PlannerFragment = 2130903139;
			public const int PlannerFragmentDayListItem = 2130903140;
			public const int PlannerFragmentMealCell = 2130903141;
			public const int PlannerFragmentMealDay = 2130903142;
			public const int RecipeItem = 2130903143;
			public const int RecipesFragment = 2130903144;
			public const int Register = 2130903145;
			public const int SearchResults = 2130903146;
			public const int Settings = 2130903147;
			public const int SettingsNoHandset = 2130903148;
			public const int SettingsView = 2130903149;
			public const int Tablet_Filter_Popup = 2130903150;
			public const int Tablet_Sort_Options = 2130903151;
			public const int WebOverlay = 2130903152;
			public const int cookmode = 2130903153;
			public const int cookmode_item = 2130903154;
			public const int edit_quantity_dialog_layout = 2130903155;
			public const int edit_recipe_info = 2130903156;
			public const int edit_recipe_ingredients = 2130903157;
			public const int edit_recipe_instructions = 2130903158;
			public const int edit_tags_dialog = 2130903159;
			public const int list_menus = 2130903160;
			public const int login_activity = 2130903161;
			public const int login_prompt = 2130903162;
			public const int menu_list_item = 2130903163;
			public const int multiplier_popup = 2130903164;
			public const int navigation_spinner_dropdown_item = 2130903165;
			public const int navigation_spinner_item = 2130903166;
			public const int recipe_detail_holo = 2130903167;
			public const int recipe_edit = 2130903168;
			public const int recipe_list_item = 2130903169;
			public const int recipedetail = 2130903170;
			public const int shopping_item_unsorted = 2130903171;
			public const int shopping_layout = 2130903172;
			public const int shoppinglist_aisle_picker = 2130903173;
			public const int shoppinglist_aisle_picker_list_item = 2130903174;
			public const int sort_filter_dialog = 2130903175;
			public const int syncfragment = 2130903176;
			public const int timer_dialog = 2130903177;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Menu {
			
			public const int DeleteOnlyPopupMenu = 2131689472;
			public const int DismissModifyPopupMenu = 2131689473;
			public const int EditDeletePopupMenu = 2131689474;
			public const int LoginMenu = 2131689475;
			public const int MenuDetailMenu = 2131689476;
			public const int MenusNoneSelectedMenu = 2131689477;
			public const int MenusNoneSelectedTabletMenu = 2131689478;
			public const int MenusSelectedMenu = 2131689479;
			public const int MenusSelectedTabletMenu = 2131689480;
			public const int MenusSortPopupMenu = 2131689481;
			public const int MoveDeletePopupMenu = 2131689482;
			public const int OptionsMenu = 2131689483;
			public const int PlannerPhoneMenu = 2131689484;
			public const int PlannerTabletMenu = 2131689485;
			public const int RecipeDetailMenu = 2131689486;
			public const int RecipeDetailTabletMenu = 2131689487;
			public const int RecipesTabletMenu = 2131689488;
			public const int SearchMenu = 2131689489;
			public const int ShoppingEditNoMovePopupMenu = 2131689490;
			public const int ShoppingEditPopupMenu = 2131689491;
			public const int ShoppingMenu = 2131689492;
			public const int ShoppingSortPopupMenu = 2131689493;
			public const int ShoppingTabletMenu = 2131689494;
			public const int UnsortedItemPopupMenu = 2131689495;
			public const int MainIcons = 2131689496;
			public const int MenuRecipeItemPopup = 2131689497;
			public const int PlannerDayManageMenu = 2131689498;
			public const int PlannerDayNoteMenu = 2131689499;
			public const int login_menu = 2131689500;
			public const int popupmenu_recipe_to_menu = 2131689501;
			public const int popupmenu_sort = 2131689502;
			public const int shopping_option_popup = 2131689503;
			public const int shopping_option_popup_with_send = 2131689504;
			public const int shopping_sort_popup = 2131689505;
			public const int shopping_unsorted_option_popup = 2131689506;
			public const int shopping_unsorted_option_popup_sayword = 2131689507;
			public const int sub_home_active_menu = 2131689508;
			public const int sub_home_active_menu_tablet = 2131689509;
			public const int sub_home_menu = 2131689510;
			public const int sub_home_menu_tablet = 2131689511;
			public const int sub_home_planner_menu = 2131689512;
			public const int sub_home_planner_menu_tablet = 2131689513;
			public const int sub_home_recipe_detail_menu_tablet = 2131689514;
			public const int sub_home_recipe_menu = 2131689515;
			public const int sub_home_recipe_menu_tablet = 2131689516;
			public const int sub_home_shopping_menu = 2131689517;
			public const int sub_home_shopping_menu_tablet = 2131689518;
			public const int sub_recipe_detail_menu = 2131689519;
			public const int timer_popup = 2131689520;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Raw {
			
			public const int ding = 2131099648;
			public const int drumroll = 2131099649;
			public const int ring = 2131099650;
			public const int symbols = 2131099651;
			public const int syncopated = 2131099652;
			public const int triangle = 2131099653;
			public const int droning = 2131099654;
			public const int sync4 = 2131099655;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class String {
			
			public const int ApplicationName = 2131361818;
			public const int app_id = 2131361819;
			public const int closeNavDesc = 2131361825;
			public const int com_facebook_choose_friends = 2131361808;
			public const int com_facebook_dialogloginactivity_ok_button = 2131361793;
			public const int com_facebook_internet_permission_error_message = 2131361812;
			public const int com_facebook_internet_permission_error_title = 2131361811;
			public const int com_facebook_loading = 2131361810;
			public const int com_facebook_loginview_cancel_action = 2131361799;
			public const int com_facebook_loginview_log_in_button = 2131361795;
			public const int com_facebook_loginview_log_out_action = 2131361798;
			public const int com_facebook_loginview_log_out_button = 2131361794;
			public const int com_facebook_loginview_logged_in_as = 2131361796;
			public const int com_facebook_loginview_logged_in_using_facebook = 2131361797;
			public const int com_facebook_logo_content_description = 2131361800;
			public const int com_facebook_nearby = 2131361809;
			public const int com_facebook_picker_done_button_text = 2131361807;
			public const int com_facebook_placepicker_subtitle_catetory_only_format = 2131361805;
			public const int com_facebook_placepicker_subtitle_format = 2131361804;
			public const int com_facebook_placepicker_subtitle_were_here_only_format = 2131361806;
			public const int com_facebook_requesterror_password_changed = 2131361815;
			public const int com_facebook_requesterror_permissions = 2131361817;
			public const int com_facebook_requesterror_reconnect = 2131361816;
			public const int com_facebook_requesterror_relogin = 2131361814;
			public const int com_facebook_requesterror_web_login = 2131361813;
			public const int com_facebook_usersettingsfragment_log_in_button = 2131361801;
			public const int com_facebook_usersettingsfragment_logged_in = 2131361802;
			public const int com_facebook_usersettingsfragment_not_logged_in = 2131361803;
			public const int openNavDesc = 2131361824;
			public const int search_appname = 2131361820;
			public const int search_description = 2131361822;
			public const int search_hint = 2131361821;
			public const int status_bar_notification_info_overflow = 2131361792;
			public const int sync_cant_connect = 2131361823;
			public const int closed_navigation_drawer = 2131361826;
			public const int opened_navigation_drawer = 2131361827;
			public const int result_no_internet_connection = 2131361828;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Style {
			
			public const int AppTheme = 2131165198;
			public const int EditMenu = 2131165203;
			public const int EditRecipe = 2131165201;
			public const int EditRecipeHeader = 2131165202;
			public const int MarketViewerDialog = 2131165212;
			public const int NookDialog = 2131165213;
			public const int NookSettingsDialogTitle = 2131165215;
			public const int PepperActionBar = 2131165200;
			public const int PepperDialog = 2131165207;
			public const int ScalerButton = 2131165204;
			public const int ScalerPopupAnimation = 2131165205;
			public const int SettingsTheme = 2131165199;
			public const int TagDialog = 2131165211;
			public const int TextAppearance_Compat_Notification = 2131165189;
			public const int TextAppearance_Compat_Notification_Info = 2131165190;
			public const int TextAppearance_Compat_Notification_Info_Media = 2131165184;
			public const int TextAppearance_Compat_Notification_Line2 = 2131165195;
			public const int TextAppearance_Compat_Notification_Line2_Media = 2131165188;
			public const int TextAppearance_Compat_Notification_Media = 2131165185;
			public const int TextAppearance_Compat_Notification_Time = 2131165191;
			public const int TextAppearance_Compat_Notification_Time_Media = 2131165186;
			public const int TextAppearance_Compat_Notification_Title = 2131165192;
			public const int TextAppearance_Compat_Notification_Title_Media = 2131165187;
			public const int TextAppearance_TabPageIndicator = 2131165221;
			public const int Theme_CookMode = 2131165208;
			public const int Theme_PageIndicatorDefaults = 2131165217;
			public const int Theme_Splash = 2131165206;
			public const int TimerTextLarge = 2131165209;
			public const int TimerTextSmall = 2131165210;
			public const int WebDialog = 2131165214;
			public const int Widget = 2131165218;
			public const int Widget_Compat_NotificationActionContainer = 2131165193;
			public const int Widget_Compat_NotificationActionText = 2131165194;
			public const int Widget_TabPageIndicator = 2131165219;
			public const int Widget_TabPageIndicator_Text = 2131165220;
			public const int com_facebook_loginview_default_style = 2131165196;
			public const int com_facebook_loginview_silver_style = 2131165197;
			public const int marketRatingBar = 2131165216;
			public const int PopupAnimation = 2131165222;
			public const int terms_dialog = 2131165223;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Xml {
			
			public const int preferences = 2131034112;
			public const int preferences_no_cookmode = 2131034113;
			public const int searchable = 2131034114;
			public const int settings = 2131034115;
			public const int settings_no_cookmode = 2131034116;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0"), global::Android.Runtime.PreserveAttribute()]
		public class Styleable {
			
			public static int[] FontFamily = new int[] {
					2130771968,
					2130771969,
					2130771970,
					2130771971,
					2130771972,
					2130771973};
			
			public const int FontFamily_fontProviderAuthority = 0;
			public const int FontFamily_fontProviderCerts = 3;
			public const int FontFamily_fontProviderFetchStrategy = 4;
			public const int FontFamily_fontProviderFetchTimeout = 5;
			public const int FontFamily_fontProviderPackage = 1;
			public const int FontFamily_fontProviderQuery = 2;
			
			public static int[] FontFamilyFont = new int[] {
					2130771974,
					2130771975,
					2130771976};
			
			public const int FontFamilyFont_font = 1;
			public const int FontFamilyFont_fontStyle = 0;
			public const int FontFamilyFont_fontWeight = 2;
			
			public static int[] ViewPagerIndicator = new int[] {
					2130771995,
					2130771996};
			
			public const int ViewPagerIndicator_vpiTabPageIndicatorStyle = 0;
			public const int ViewPagerIndicator_vpiTabTextStyle = 1;
			
			public static int[] com_facebook_friend_picker_fragment = new int[] {
					2130771984};
			
			public const int com_facebook_friend_picker_fragment_multi_select = 0;
			
			public static int[] com_facebook_login_view = new int[] {
					2130771989,
					2130771990,
					2130771991,
					2130771992};
			
			public const int com_facebook_login_view_confirm_logout = 0;
			public const int com_facebook_login_view_fetch_user_info = 1;
			public const int com_facebook_login_view_login_text = 2;
			public const int com_facebook_login_view_logout_text = 3;
			
			public static int[] com_facebook_picker_fragment = new int[] {
					2130771977,
					2130771978,
					2130771979,
					2130771980,
					2130771981,
					2130771982,
					2130771983};
			
			public const int com_facebook_picker_fragment_done_button_background = 6;
			public const int com_facebook_picker_fragment_done_button_text = 4;
			public const int com_facebook_picker_fragment_extra_fields = 1;
			public const int com_facebook_picker_fragment_show_pictures = 0;
			public const int com_facebook_picker_fragment_show_title_bar = 2;
			public const int com_facebook_picker_fragment_title_bar_background = 5;
			public const int com_facebook_picker_fragment_title_text = 3;
			
			public static int[] com_facebook_place_picker_fragment = new int[] {
					2130771985,
					2130771986,
					2130771987,
					2130771988};
			
			public const int com_facebook_place_picker_fragment_radius_in_meters = 0;
			public const int com_facebook_place_picker_fragment_results_limit = 1;
			public const int com_facebook_place_picker_fragment_search_text = 2;
			public const int com_facebook_place_picker_fragment_show_search_box = 3;
			
			public static int[] com_facebook_profile_picture_view = new int[] {
					2130771993,
					2130771994};
			
			public const int com_facebook_profile_picture_view_is_cropped = 1;
			public const int com_facebook_profile_picture_view_preset_size = 0;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591

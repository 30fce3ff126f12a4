#pragma warning disable 1591

namespace LMSMobile
{
	public partial class Resource
	{
		public partial class @String
		{
			
			public const int abc_action_bar_home_description = 2131886122;
			
			public const int abc_action_bar_up_description = 2131886123;
			
			public const int abc_action_menu_overflow_description = 2131886124;
			
			public const int abc_action_mode_done = 2131886125;
			
			public const int abc_activitychooserview_choose_application = 2131886127;
			
			public const int abc_activity_chooser_view_see_all = 2131886126;
			
			public const int abc_capital_off = 2131886128;
			
			public const int abc_capital_on = 2131886129;
			
			public const int abc_menu_alt_shortcut_label = 2131886130;
			
			public const int abc_menu_ctrl_shortcut_label = 2131886131;
			
			public const int abc_menu_delete_shortcut_label = 2131886132;
			
			public const int abc_menu_enter_shortcut_label = 2131886133;
			
			public const int abc_menu_function_shortcut_label = 2131886134;
			
			public const int abc_menu_meta_shortcut_label = 2131886135;
			
			public const int abc_menu_shift_shortcut_label = 2131886136;
			
			public const int abc_menu_space_shortcut_label = 2131886137;
			
			public const int abc_menu_sym_shortcut_label = 2131886138;
			
			public const int abc_prepend_shortcut_label = 2131886139;
			
			public const int abc_search_hint = 2131886140;
			
			public const int abc_searchview_description_clear = 2131886141;
			
			public const int abc_searchview_description_query = 2131886142;
			
			public const int abc_searchview_description_search = 2131886143;
			
			public const int abc_searchview_description_submit = 2131886144;
			
			public const int abc_searchview_description_voice = 2131886145;
			
			public const int abc_shareactionprovider_share_with = 2131886146;
			
			public const int abc_shareactionprovider_share_with_application = 2131886147;
			
			public const int abc_toolbar_collapse_description = 2131886148;
			
			public const int about_this_version = 2131886149;
			
			public const int access_personal_information = 2131886150;
			
			public const int access_personal_information_body = 2131886151;
			
			public const int access_personal_information_body1 = 2131886152;
			
			public const int access_personal_information_body2 = 2131886153;
			
			public const int action = 2131886154;
			
			public const int action_settings = 2131886155;
			
			public const int Active_Filter = 2131886080;
			
			public const int add_delay = 2131886156;
			
			public const int add_docket = 2131886157;
			
			public const int add_docket_to_empty_packet = 2131886158;
			
			public const int add_image = 2131886159;
			
			public const int add_rake = 2131886160;
			
			public const int add_row = 2131886161;
			
			public const int add_task = 2131886162;
			
			public const int add_tickets = 2131886163;
			
			public const int add_wagons = 2131886164;
			
			public const int agent = 2131886165;
			
			public const int alert = 2131886166;
			
			public const int All = 2131886081;
			
			public const int allocate_logs = 2131886167;
			
			public const int allocated = 2131886168;
			
			public const int allocated_to = 2131886169;
			
			public const int already = 2131886170;
			
			public const int already_resolved = 2131886171;
			
			public const int already_scanned = 2131886172;
			
			public const int androidx_startup = 2131886173;
			
			public const int app_name = 2131886174;
			
			public const int app_name_home = 2131886175;
			
			public const int app_name_office = 2131886176;
			
			public const int app_name_prep = 2131886177;
			
			public const int app_name_uat = 2131886178;
			
			public const int app_name_uat_prod = 2131886179;
			
			public const int appbar_scrolling_view_behavior = 2131886180;
			
			public const int apply_condition = 2131886181;
			
			public const int are_wrong = 2131886182;
			
			public const int assoc_row = 2131886183;
			
			public const int available_packet = 2131886184;
			
			public const int avg = 2131886185;
			
			public const int avg_pc_size = 2131886186;
			
			public const int avgsed_outside_range = 2131886187;
			
			public const int back_tally_base_data = 2131886188;
			
			public const int background = 2131886189;
			
			public const int background_body = 2131886190;
			
			public const int background_body1 = 2131886191;
			
			public const int background_body10 = 2131886192;
			
			public const int background_body2 = 2131886193;
			
			public const int background_body3 = 2131886194;
			
			public const int background_body4 = 2131886195;
			
			public const int background_body5 = 2131886196;
			
			public const int background_body6 = 2131886197;
			
			public const int background_body7 = 2131886198;
			
			public const int background_body8 = 2131886199;
			
			public const int background_body9 = 2131886200;
			
			public const int backtally = 2131886201;
			
			public const int bad_tare = 2131886202;
			
			public const int barcode = 2131886203;
			
			public const int barcode_unexpected = 2131886204;
			
			public const int barcode_unexpected_error = 2131886205;
			
			public const int bottom_sheet_behavior = 2131886206;
			
			public const int bottomsheet_action_collapse = 2131886207;
			
			public const int bottomsheet_action_expand = 2131886208;
			
			public const int bottomsheet_action_expand_halfway = 2131886209;
			
			public const int bottomsheet_drag_handle_clicked = 2131886210;
			
			public const int bottomsheet_drag_handle_content_description = 2131886211;
			
			public const int bt_task_no_close = 2131886212;
			
			public const int by = 2131886213;
			
			public const int call_notification_answer_action = 2131886214;
			
			public const int call_notification_answer_video_action = 2131886215;
			
			public const int call_notification_decline_action = 2131886216;
			
			public const int call_notification_hang_up_action = 2131886217;
			
			public const int call_notification_incoming_text = 2131886218;
			
			public const int call_notification_ongoing_text = 2131886219;
			
			public const int call_notification_screening_text = 2131886220;
			
			public const int camera_permission_not_granted = 2131886221;
			
			public const int cancel = 2131886222;
			
			public const int Cant_move_Docket_split = 2131886082;
			
			public const int cant_regrade = 2131886223;
			
			public const int carrier = 2131886224;
			
			public const int carrier_invalid = 2131886225;
			
			public const int change_location = 2131886226;
			
			public const int change_logspec = 2131886227;
			
			public const int change_password = 2131886228;
			
			public const int change_row_status = 2131886229;
			
			public const int change_target_row = 2131886230;
			
			public const int character_counter_content_description = 2131886231;
			
			public const int character_counter_overflowed_content_description = 2131886232;
			
			public const int character_counter_pattern = 2131886233;
			
			public const int check_scale = 2131886234;
			
			public const int checkscaled_successfully = 2131886235;
			
			public const int clear_text_end_icon_content_description = 2131886236;
			
			public const int close = 2131886237;
			
			public const int close_row = 2131886238;
			
			public const int closed = 2131886239;
			
			public const int Comments = 2131886083;
			
			public const int common_google_play_services_enable_button = 2131886240;
			
			public const int common_google_play_services_enable_text = 2131886241;
			
			public const int common_google_play_services_enable_title = 2131886242;
			
			public const int common_google_play_services_install_button = 2131886243;
			
			public const int common_google_play_services_install_text = 2131886244;
			
			public const int common_google_play_services_install_title = 2131886245;
			
			public const int common_google_play_services_notification_channel_name = 2131886246;
			
			public const int common_google_play_services_notification_ticker = 2131886247;
			
			public const int common_google_play_services_unknown_issue = 2131886248;
			
			public const int common_google_play_services_unsupported_text = 2131886249;
			
			public const int common_google_play_services_update_button = 2131886250;
			
			public const int common_google_play_services_update_text = 2131886251;
			
			public const int common_google_play_services_update_title = 2131886252;
			
			public const int common_google_play_services_updating_text = 2131886253;
			
			public const int common_google_play_services_wear_update_text = 2131886254;
			
			public const int common_open_on_phone = 2131886255;
			
			public const int common_signin_button_text = 2131886256;
			
			public const int common_signin_button_text_long = 2131886257;
			
			public const int complete = 2131886258;
			
			public const int complete_lift = 2131886259;
			
			public const int condition = 2131886260;
			
			public const int condition_count = 2131886261;
			
			public const int confirm = 2131886262;
			
			public const int confirm_length = 2131886263;
			
			public const int confirm_password = 2131886264;
			
			public const int confirm_password_hint = 2131886265;
			
			public const int contact_lms = 2131886266;
			
			public const int contact_manager = 2131886267;
			
			public const int container = 2131886268;
			
			public const int container_empty = 2131886269;
			
			public const int container_in_use = 2131886270;
			
			public const int container_management = 2131886271;
			
			public const int container_sealed = 2131886272;
			
			public const int cookies = 2131886273;
			
			public const int cookies_body = 2131886274;
			
			public const int cookies_body1 = 2131886275;
			
			public const int cookies_body2 = 2131886276;
			
			public const int copy_toast_msg = 2131886277;
			
			public const int copyright = 2131886278;
			
			public const int correct_row = 2131886279;
			
			public const int count = 2131886280;
			
			public const int create_lift = 2131886281;
			
			public const int create_new_row = 2131886282;
			
			public const int create_rail_docket = 2131886283;
			
			public const int create_row_docket = 2131886284;
			
			public const int create_truck_docket = 2131886285;
			
			public const int create_truck_docket_from_qr_code = 2131886286;
			
			public const int created = 2131886287;
			
			public const int crew = 2131886288;
			
			public const int current_password = 2131886289;
			
			public const int cutlength = 2131886290;
			
			public const int deallocate_logs = 2131886291;
			
			public const int delay_stopped = 2131886292;
			
			public const int delete = 2131886293;
			
			public const int destination = 2131886294;
			
			public const int detail = 2131886295;
			
			public const int Discharge_ = 2131886084;
			
			public const int dispatch = 2131886296;
			
			public const int dispatched = 2131886297;
			
			public const int do_you_want_to_move_log = 2131886298;
			
			public const int do_you_want_to_remove = 2131886299;
			
			public const int docket = 2131886300;
			
			public const int docket_blank = 2131886301;
			
			public const int docket_check = 2131886302;
			
			public const int docket_created = 2131886303;
			
			public const int docket_details = 2131886304;
			
			public const int docket_duplicate = 2131886305;
			
			public const int docket_edited = 2131886306;
			
			public const int docket_list = 2131886307;
			
			public const int docket_management = 2131886308;
			
			public const int docket_photos = 2131886309;
			
			public const int docket_type = 2131886310;
			
			public const int does_not_exist = 2131886311;
			
			public const int driver = 2131886312;
			
			public const int ed = 2131886313;
			
			public const int edit = 2131886314;
			
			public const int edit_docket = 2131886315;
			
			public const int edit_rake = 2131886316;
			
			public const int empty_wagon_msg = 2131886317;
			
			public const int empty_wagon_warning = 2131886318;
			
			public const int empty_wagons = 2131886319;
			
			public const int enter_log_length = 2131886320;
			
			public const int enter_row_name = 2131886321;
			
			public const int enter_seal_number = 2131886322;
			
			public const int err = 2131886323;
			
			public const int errmsg = 2131886324;
			
			public const int error = 2131886325;
			
			public const int error_a11y_label = 2131886326;
			
			public const int error_change_password = 2131886327;
			
			public const int error_icon_content_description = 2131886328;
			
			public const int error_manifest_msg = 2131886329;
			
			public const int error_manifest_msg_no_destination = 2131886330;
			
			public const int error_manifest_msg_no_email = 2131886331;
			
			public const int error_new_password = 2131886332;
			
			public const int eta = 2131886333;
			
			public const int ETA_ = 2131886085;
			
			public const int etd = 2131886334;
			
			public const int ETD_ = 2131886086;
			
			public const int exist = 2131886335;
			
			public const int Exit_Without_Save = 2131886087;
			
			public const int expected = 2131886336;
			
			public const int exposed_dropdown_menu_content_description = 2131886337;
			
			public const int fab_transformation_scrim_behavior = 2131886338;
			
			public const int fab_transformation_sheet_behavior = 2131886339;
			
			public const int face = 2131886340;
			
			public const int face_empty = 2131886341;
			
			public const int fail_reason = 2131886342;
			
			public const int failed = 2131886343;
			
			public const int Failed = 2131886089;
			
			public const int failed_phyto = 2131886344;
			
			public const int FAIL_INSPECTION = 2131886088;
			
			public const int fallback_menu_item_copy_link = 2131886345;
			
			public const int fallback_menu_item_open_in_browser = 2131886346;
			
			public const int fallback_menu_item_share_link = 2131886347;
			
			public const int felldate = 2131886348;
			
			public const int fetching_details = 2131886349;
			
			public const int filter = 2131886350;
			
			public const int finish = 2131886351;
			
			public const int Finish_Comment = 2131886090;
			
			public const int finish_scaling = 2131886352;
			
			public const int first_ticket = 2131886353;
			
			public const int flag_condition = 2131886354;
			
			public const int flag_log = 2131886355;
			
			public const int fmo_invalid = 2131886356;
			
			public const int font_family = 2131886357;
			
			public const int for_ppl = 2131886358;
			
			public const int forest = 2131886359;
			
			public const int forest_invalid = 2131886360;
			
			public const int forest_owner = 2131886361;
			
			public const int found = 2131886362;
			
			public const int from = 2131886363;
			
			public const int generate_manifest_report = 2131886364;
			
			public const int grade = 2131886365;
			
			public const int gross = 2131886366;
			
			public const int gross_high = 2131886367;
			
			public const int header_content = 2131886368;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131886369;
			
			public const int hnt_password = 2131886370;
			
			public const int hnt_username = 2131886371;
			
			public const int icon_content_description = 2131886372;
			
			public const int image = 2131886373;
			
			public const int image_not_taken = 2131886374;
			
			public const int in_this_privacy_policy = 2131886375;
			
			public const int incorrect_barcode = 2131886376;
			
			public const int incorrect_row = 2131886377;
			
			public const int Incorrect_username_or_password = 2131886091;
			
			public const int indocket = 2131886378;
			
			public const int initial = 2131886379;
			
			public const int Inspd = 2131886092;
			
			public const int inspect = 2131886380;
			
			public const int inspection = 2131886381;
			
			public const int Inspection_Notes = 2131886093;
			
			public const int Inspection_Notes_ = 2131886094;
			
			public const int Inspection_Status = 2131886095;
			
			public const int intellectual_property = 2131886382;
			
			public const int intellectual_property_body = 2131886383;
			
			public const int invalid = 2131886384;
			
			public const int invalid_barcode_range = 2131886385;
			
			public const int invalid_first_range = 2131886386;
			
			public const int invalid_password = 2131886387;
			
			public const int invalid_range = 2131886388;
			
			public const int invalid_second_range = 2131886389;
			
			public const int is_wrong = 2131886390;
			
			public const int item_view_role_description = 2131886391;
			
			public const int job = 2131886392;
			
			public const int Job_Number = 2131886096;
			
			public const int join_lift = 2131886393;
			
			public const int key_and = 2131886394;
			
			public const int key_or = 2131886395;
			
			public const int Last_Inspection_ = 2131886097;
			
			public const int Last_Inspector_ = 2131886098;
			
			public const int last_ticket = 2131886396;
			
			public const int lbl_password = 2131886397;
			
			public const int lbl_username = 2131886398;
			
			public const int length = 2131886399;
			
			public const int length_entered = 2131886400;
			
			public const int lift = 2131886401;
			
			public const int lifts_to_go = 2131886402;
			
			public const int list_conditions = 2131886403;
			
			public const int load = 2131886404;
			
			public const int load_container = 2131886405;
			
			public const int loaded = 2131886406;
			
			public const int loaded_packet = 2131886407;
			
			public const int loaded_packets = 2131886408;
			
			public const int loaded_to_other_container = 2131886409;
			
			public const int location = 2131886410;
			
			public const int log = 2131886411;
			
			public const int log_allocated_to_different_lot = 2131886412;
			
			public const int log_deallocated = 2131886413;
			
			public const int log_in_different_lot = 2131886414;
			
			public const int log_lookup = 2131886415;
			
			public const int log_not_of_docket = 2131886416;
			
			public const int log_not_scaled = 2131886417;
			
			public const int log_scaled = 2131886418;
			
			public const int log_scaling = 2131886419;
			
			public const int log_specification = 2131886420;
			
			public const int log_tickets = 2131886421;
			
			public const int loggingcontractor_invalid = 2131886422;
			
			public const int login_button = 2131886423;
			
			public const int logout = 2131886424;
			
			public const int logout_warning = 2131886425;
			
			public const int logs = 2131886426;
			
			public const int logs_allocated = 2131886427;
			
			public const int logs_docket_regraded = 2131886428;
			
			public const int logspec = 2131886429;
			
			public const int LogSpec_ = 2131886099;
			
			public const int logspec_blank = 2131886430;
			
			public const int logspec_correction = 2131886431;
			
			public const int LogSpec_corrections_are_only_allowed_on_the_same_date_the_docket_was_scaled = 2131886100;
			
			public const int logspec_same = 2131886432;
			
			public const int logspecificationid_invalid = 2131886433;
			
			public const int lot = 2131886434;
			
			public const int lot_to = 2131886435;
			
			public const int m3_exceed_max_badge_text_suffix = 2131886436;
			
			public const int m3_ref_typeface_brand_medium = 2131886437;
			
			public const int m3_ref_typeface_brand_regular = 2131886438;
			
			public const int m3_ref_typeface_plain_medium = 2131886439;
			
			public const int m3_ref_typeface_plain_regular = 2131886440;
			
			public const int m3_sys_motion_easing_emphasized = 2131886441;
			
			public const int m3_sys_motion_easing_emphasized_accelerate = 2131886442;
			
			public const int m3_sys_motion_easing_emphasized_decelerate = 2131886443;
			
			public const int m3_sys_motion_easing_emphasized_path_data = 2131886444;
			
			public const int m3_sys_motion_easing_legacy = 2131886445;
			
			public const int m3_sys_motion_easing_legacy_accelerate = 2131886446;
			
			public const int m3_sys_motion_easing_legacy_decelerate = 2131886447;
			
			public const int m3_sys_motion_easing_linear = 2131886448;
			
			public const int m3_sys_motion_easing_standard = 2131886449;
			
			public const int m3_sys_motion_easing_standard_accelerate = 2131886450;
			
			public const int m3_sys_motion_easing_standard_decelerate = 2131886451;
			
			public const int manage_rakes = 2131886452;
			
			public const int manifest = 2131886453;
			
			public const int manifest_msg = 2131886454;
			
			public const int manifest_train = 2131886455;
			
			public const int mark_log = 2131886456;
			
			public const int marshaller = 2131886457;
			
			public const int matched_password = 2131886458;
			
			public const int material_clock_display_divider = 2131886459;
			
			public const int material_clock_toggle_content_description = 2131886460;
			
			public const int material_hour_24h_suffix = 2131886461;
			
			public const int material_hour_selection = 2131886462;
			
			public const int material_hour_suffix = 2131886463;
			
			public const int material_minute_selection = 2131886464;
			
			public const int material_minute_suffix = 2131886465;
			
			public const int material_motion_easing_accelerated = 2131886466;
			
			public const int material_motion_easing_decelerated = 2131886467;
			
			public const int material_motion_easing_emphasized = 2131886468;
			
			public const int material_motion_easing_linear = 2131886469;
			
			public const int material_motion_easing_standard = 2131886470;
			
			public const int material_slider_range_end = 2131886471;
			
			public const int material_slider_range_start = 2131886472;
			
			public const int material_slider_value = 2131886473;
			
			public const int material_timepicker_am = 2131886474;
			
			public const int material_timepicker_clock_mode_description = 2131886475;
			
			public const int material_timepicker_hour = 2131886476;
			
			public const int material_timepicker_minute = 2131886477;
			
			public const int material_timepicker_pm = 2131886478;
			
			public const int material_timepicker_select_time = 2131886479;
			
			public const int material_timepicker_text_input_mode_description = 2131886480;
			
			public const int max = 2131886481;
			
			public const int max_expect_length = 2131886482;
			
			public const int max_pkts = 2131886483;
			
			public const int measure_log_lengths = 2131886484;
			
			public const int min = 2131886485;
			
			public const int min_expect_length = 2131886486;
			
			public const int mismatch = 2131886487;
			
			public const int mismatch_logspec_for_face = 2131886488;
			
			public const int mismatch_password = 2131886489;
			
			public const int missing = 2131886490;
			
			public const int mix = 2131886491;
			
			public const int Mixed = 2131886101;
			
			public const int mixed_grade_allowed = 2131886492;
			
			public const int mixed_grade_not_allowed = 2131886493;
			
			public const int move = 2131886494;
			
			public const int move_load = 2131886495;
			
			public const int moved = 2131886496;
			
			public const int msg_after_docket_complete = 2131886497;
			
			public const int mtrl_badge_numberless_content_description = 2131886498;
			
			public const int mtrl_checkbox_button_icon_path_checked = 2131886499;
			
			public const int mtrl_checkbox_button_icon_path_group_name = 2131886500;
			
			public const int mtrl_checkbox_button_icon_path_indeterminate = 2131886501;
			
			public const int mtrl_checkbox_button_icon_path_name = 2131886502;
			
			public const int mtrl_checkbox_button_path_checked = 2131886503;
			
			public const int mtrl_checkbox_button_path_group_name = 2131886504;
			
			public const int mtrl_checkbox_button_path_name = 2131886505;
			
			public const int mtrl_checkbox_button_path_unchecked = 2131886506;
			
			public const int mtrl_checkbox_state_description_checked = 2131886507;
			
			public const int mtrl_checkbox_state_description_indeterminate = 2131886508;
			
			public const int mtrl_checkbox_state_description_unchecked = 2131886509;
			
			public const int mtrl_chip_close_icon_content_description = 2131886510;
			
			public const int mtrl_exceed_max_badge_number_content_description = 2131886511;
			
			public const int mtrl_exceed_max_badge_number_suffix = 2131886512;
			
			public const int mtrl_picker_a11y_next_month = 2131886513;
			
			public const int mtrl_picker_a11y_prev_month = 2131886514;
			
			public const int mtrl_picker_announce_current_range_selection = 2131886515;
			
			public const int mtrl_picker_announce_current_selection = 2131886516;
			
			public const int mtrl_picker_announce_current_selection_none = 2131886517;
			
			public const int mtrl_picker_cancel = 2131886518;
			
			public const int mtrl_picker_confirm = 2131886519;
			
			public const int mtrl_picker_date_header_selected = 2131886520;
			
			public const int mtrl_picker_date_header_title = 2131886521;
			
			public const int mtrl_picker_date_header_unselected = 2131886522;
			
			public const int mtrl_picker_day_of_week_column_header = 2131886523;
			
			public const int mtrl_picker_end_date_description = 2131886524;
			
			public const int mtrl_picker_invalid_format = 2131886525;
			
			public const int mtrl_picker_invalid_format_example = 2131886526;
			
			public const int mtrl_picker_invalid_format_use = 2131886527;
			
			public const int mtrl_picker_invalid_range = 2131886528;
			
			public const int mtrl_picker_navigate_to_current_year_description = 2131886529;
			
			public const int mtrl_picker_navigate_to_year_description = 2131886530;
			
			public const int mtrl_picker_out_of_range = 2131886531;
			
			public const int mtrl_picker_range_header_only_end_selected = 2131886532;
			
			public const int mtrl_picker_range_header_only_start_selected = 2131886533;
			
			public const int mtrl_picker_range_header_selected = 2131886534;
			
			public const int mtrl_picker_range_header_title = 2131886535;
			
			public const int mtrl_picker_range_header_unselected = 2131886536;
			
			public const int mtrl_picker_save = 2131886537;
			
			public const int mtrl_picker_start_date_description = 2131886538;
			
			public const int mtrl_picker_text_input_date_hint = 2131886539;
			
			public const int mtrl_picker_text_input_date_range_end_hint = 2131886540;
			
			public const int mtrl_picker_text_input_date_range_start_hint = 2131886541;
			
			public const int mtrl_picker_text_input_day_abbr = 2131886542;
			
			public const int mtrl_picker_text_input_month_abbr = 2131886543;
			
			public const int mtrl_picker_text_input_year_abbr = 2131886544;
			
			public const int mtrl_picker_today_description = 2131886545;
			
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131886546;
			
			public const int mtrl_picker_toggle_to_day_selection = 2131886547;
			
			public const int mtrl_picker_toggle_to_text_input_mode = 2131886548;
			
			public const int mtrl_picker_toggle_to_year_selection = 2131886549;
			
			public const int mtrl_switch_thumb_group_name = 2131886550;
			
			public const int mtrl_switch_thumb_path_checked = 2131886551;
			
			public const int mtrl_switch_thumb_path_morphing = 2131886552;
			
			public const int mtrl_switch_thumb_path_name = 2131886553;
			
			public const int mtrl_switch_thumb_path_pressed = 2131886554;
			
			public const int mtrl_switch_thumb_path_unchecked = 2131886555;
			
			public const int mtrl_switch_track_decoration_path = 2131886556;
			
			public const int mtrl_switch_track_path = 2131886557;
			
			public const int mtrl_timepicker_cancel = 2131886558;
			
			public const int mtrl_timepicker_confirm = 2131886559;
			
			public const int nav_header_desc = 2131886560;
			
			public const int nav_header_subtitle = 2131886561;
			
			public const int nav_header_title = 2131886562;
			
			public const int navigation_drawer_close = 2131886563;
			
			public const int navigation_drawer_open = 2131886564;
			
			public const int net = 2131886565;
			
			public const int new_password = 2131886566;
			
			public const int new_word = 2131886567;
			
			public const int next = 2131886568;
			
			public const int no = 2131886569;
			
			public const int no_change = 2131886570;
			
			public const int no_container_selected = 2131886571;
			
			public const int no_country = 2131886572;
			
			public const int no_delay_found = 2131886573;
			
			public const int no_destination = 2131886574;
			
			public const int no_logcount = 2131886575;
			
			public const int No_Network = 2131886102;
			
			public const int no_new_password = 2131886576;
			
			public const int no_password = 2131886577;
			
			public const int no_range = 2131886578;
			
			public const int no_row = 2131886579;
			
			public const int no_ticket = 2131886580;
			
			public const int no_ticket_scanned = 2131886581;
			
			public const int no_username = 2131886582;
			
			public const int no_vessel = 2131886583;
			
			public const int not = 2131886584;
			
			public const int not_decimal = 2131886585;
			
			public const int Not_Inspected = 2131886103;
			
			public const int not_in_docket = 2131886586;
			
			public const int not_loaded_in_container = 2131886587;
			
			public const int not_set = 2131886588;
			
			public const int number = 2131886589;
			
			public const int ok = 2131886590;
			
			public const int old_version_running = 2131886591;
			
			public const int op = 2131886592;
			
			public const int open = 2131886593;
			
			public const int open_row = 2131886594;
			
			public const int outdocket = 2131886595;
			
			public const int packet = 2131886596;
			
			public const int Passed = 2131886106;
			
			public const int passed = 2131886597;
			
			public const int Password_expired = 2131886107;
			
			public const int password_toggle_content_description = 2131886598;
			
			public const int PASS_INSPECTION = 2131886104;
			
			public const int path_password_eye = 2131886599;
			
			public const int path_password_eye_mask_strike_through = 2131886600;
			
			public const int path_password_eye_mask_visible = 2131886601;
			
			public const int path_password_strike_through = 2131886602;
			
			public const int pe = 2131886603;
			
			public const int pending = 2131886604;
			
			public const int personal_data = 2131886605;
			
			public const int personal_data_body = 2131886606;
			
			public const int personal_data_body1 = 2131886607;
			
			public const int personal_data_body2 = 2131886608;
			
			public const int personal_data_body3 = 2131886609;
			
			public const int personal_information = 2131886610;
			
			public const int personal_information2 = 2131886611;
			
			public const int personal_information2_body = 2131886612;
			
			public const int personal_information2_body1 = 2131886613;
			
			public const int personal_information_body = 2131886614;
			
			public const int photos = 2131886615;
			
			public const int phyto = 2131886616;
			
			public const int Phyto_Sanitary_Inspections = 2131886108;
			
			public const int pieces = 2131886617;
			
			public const int pieces_full = 2131886618;
			
			public const int pkt = 2131886619;
			
			public const int place = 2131886620;
			
			public const int Platform_access_denied = 2131886109;
			
			public const int Please_check_connection_and_try_again = 2131886110;
			
			public const int ppl_blank = 2131886621;
			
			public const int ppl_has_no_fmo = 2131886622;
			
			public const int pre_advised = 2131886623;
			
			public const int pri1 = 2131886624;
			
			public const int pri10 = 2131886625;
			
			public const int pri11 = 2131886626;
			
			public const int pri12 = 2131886627;
			
			public const int pri2 = 2131886628;
			
			public const int pri3 = 2131886629;
			
			public const int pri4 = 2131886630;
			
			public const int pri5 = 2131886631;
			
			public const int pri6 = 2131886632;
			
			public const int pri7 = 2131886633;
			
			public const int pri8 = 2131886634;
			
			public const int pri9 = 2131886635;
			
			public const int principal = 2131886636;
			
			public const int Principal = 2131886111;
			
			public const int Principal_ = 2131886112;
			
			public const int privacy_policy = 2131886637;
			
			public const int process_face = 2131886638;
			
			public const int process_task = 2131886639;
			
			public const int processing = 2131886640;
			
			public const int PROCESS_INSPECTION = 2131886105;
			
			public const int protect_information = 2131886641;
			
			public const int protect_information_body = 2131886642;
			
			public const int pull_out = 2131886643;
			
			public const int qc = 2131886644;
			
			public const int qc_confirm_removal = 2131886645;
			
			public const int QR = 2131886113;
			
			public const int quality_check = 2131886646;
			
			public const int quality_control = 2131886647;
			
			public const int Quantity_ = 2131886114;
			
			public const int rail_management = 2131886648;
			
			public const int rake = 2131886649;
			
			public const int rake_front = 2131886650;
			
			public const int rec_net = 2131886654;
			
			public const int rec_vol = 2131886655;
			
			public const int ready = 2131886651;
			
			public const int reallocate_logs = 2131886652;
			
			public const int reason = 2131886653;
			
			public const int receive = 2131886656;
			
			public const int receive_rail_docket = 2131886657;
			
			public const int received = 2131886658;
			
			public const int recipient = 2131886659;
			
			public const int redundant_task_close = 2131886660;
			
			public const int regrade = 2131886661;
			
			public const int regrade_confirm = 2131886662;
			
			public const int regrade_log = 2131886663;
			
			public const int regraded = 2131886664;
			
			public const int regraded_and_moved = 2131886665;
			
			public const int reject = 2131886666;
			
			public const int reject_code = 2131886667;
			
			public const int reject_log = 2131886668;
			
			public const int reject_reason = 2131886669;
			
			public const int reject_unreject_log = 2131886670;
			
			public const int rejected = 2131886671;
			
			public const int release = 2131886672;
			
			public const int remove_tickets = 2131886673;
			
			public const int req = 2131886674;
			
			public const int Reqd = 2131886115;
			
			public const int row = 2131886675;
			
			public const int row_confirmation = 2131886676;
			
			public const int row_list = 2131886677;
			
			public const int row_locked = 2131886678;
			
			public const int row_not_allocated = 2131886679;
			
			public const int rowname_too_long = 2131886680;
			
			public const int rows = 2131886681;
			
			public const int s2s = 2131886682;
			
			public const int s2s_select_job = 2131886683;
			
			public const int salelength = 2131886684;
			
			public const int save = 2131886685;
			
			public const int save_cancelled = 2131886686;
			
			public const int save_this_length = 2131886687;
			
			public const int saved = 2131886688;
			
			public const int scale = 2131886689;
			
			public const int scale_date = 2131886690;
			
			public const int scale_logs = 2131886691;
			
			public const int scale_rate_blank = 2131886692;
			
			public const int scale_rate_incorrect = 2131886693;
			
			public const int scaled = 2131886694;
			
			public const int scaled_by = 2131886695;
			
			public const int scaled_logs = 2131886696;
			
			public const int scaler = 2131886697;
			
			public const int scaling_audit = 2131886698;
			
			public const int scaling_complete = 2131886699;
			
			public const int scaling_menu = 2131886700;
			
			public const int scaling_not_complete = 2131886701;
			
			public const int scaling_not_started = 2131886702;
			
			public const int scaling_started = 2131886703;
			
			public const int scan_barcode = 2131886704;
			
			public const int scan_lift = 2131886705;
			
			public const int scan_qrcode = 2131886706;
			
			public const int scan_ticket_from_row = 2131886707;
			
			public const int scan_ticket_from_row_2 = 2131886708;
			
			public const int scan_truck_trailer = 2131886709;
			
			public const int scanned = 2131886710;
			
			public const int scanned_logs = 2131886711;
			
			public const int seal = 2131886712;
			
			public const int search_menu_title = 2131886713;
			
			public const int searchbar_scrolling_view_behavior = 2131886714;
			
			public const int searching = 2131886715;
			
			public const int searchview_clear_text_content_description = 2131886716;
			
			public const int searchview_navigation_content_description = 2131886717;
			
			public const int security = 2131886718;
			
			public const int security_body = 2131886719;
			
			public const int sed = 2131886720;
			
			public const int select = 2131886721;
			
			public const int select_container_face = 2131886722;
			
			public const int select_country = 2131886723;
			
			public const int select_delay = 2131886724;
			
			public const int Set_Filter = 2131886116;
			
			public const int set_pe = 2131886725;
			
			public const int set_row = 2131886726;
			
			public const int side_sheet_accessibility_pane_title = 2131886727;
			
			public const int side_sheet_behavior = 2131886728;
			
			public const int source = 2131886729;
			
			public const int species = 2131886730;
			
			public const int start_delay = 2131886731;
			
			public const int start_scaling = 2131886732;
			
			public const int Status_ = 2131886117;
			
			public const int status = 2131886733;
			
			public const int status_bar_notification_info_overflow = 2131886734;
			
			public const int stevedore = 2131886735;
			
			public const int stock_vol = 2131886736;
			
			public const int stop_delay = 2131886737;
			
			public const int storage_permission_not_granted = 2131886738;
			
			public const int success_manifest_msg = 2131886739;
			
			public const int successful = 2131886740;
			
			public const int tare = 2131886741;
			
			public const int tare_high = 2131886742;
			
			public const int target_volume = 2131886743;
			
			public const int target_weight_exceeded = 2131886744;
			
			public const int task = 2131886745;
			
			public const int task_closed = 2131886746;
			
			public const int tasks = 2131886747;
			
			public const int term = 2131886748;
			
			public const int term_heading = 2131886749;
			
			public const int terms_of_use = 2131886750;
			
			public const int ticket = 2131886751;
			
			public const int ticket_in_use = 2131886752;
			
			public const int ticket_scaled_cant_unallocate = 2131886753;
			
			public const int tickets_required = 2131886754;
			
			public const int tickets_to_deallocate = 2131886755;
			
			public const int to = 2131886756;
			
			public const int to_row = 2131886757;
			
			public const int to_wagon = 2131886758;
			
			public const int to_yard = 2131886759;
			
			public const int togo = 2131886760;
			
			public const int total = 2131886761;
			
			public const int total_logs = 2131886762;
			
			public const int total_wagons = 2131886763;
			
			public const int trailer = 2131886764;
			
			public const int train = 2131886765;
			
			public const int transport = 2131886766;
			
			public const int treatment = 2131886767;
			
			public const int truck = 2131886768;
			
			public const int type = 2131886769;
			
			public const int undispatch = 2131886770;
			
			public const int undo_reject = 2131886771;
			
			public const int unload = 2131886772;
			
			public const int unload_container = 2131886773;
			
			public const int unload_vessel = 2131886774;
			
			public const int unloaded = 2131886775;
			
			public const int unscaled_packet_msg = 2131886776;
			
			public const int unscaled_packet_warning = 2131886777;
			
			public const int unscaled_packets = 2131886778;
			
			public const int unset_pe = 2131886779;
			
			public const int unset_row = 2131886780;
			
			public const int unset_row_from_pe = 2131886781;
			
			public const int uom = 2131886782;
			
			public const int valid_row = 2131886783;
			
			public const int valid_yard = 2131886784;
			
			public const int version = 2131886785;
			
			public const int vessel = 2131886786;
			
			public const int Vessel_ = 2131886118;
			
			public const int Vessel_Name = 2131886119;
			
			public const int view = 2131886787;
			
			public const int view_docket = 2131886788;
			
			public const int volume = 2131886789;
			
			public const int wagon = 2131886790;
			
			public const int wagon_already_added = 2131886791;
			
			public const int wagon_has_loaded_packet = 2131886792;
			
			public const int wagon_list = 2131886793;
			
			public const int Wagon_Number = 2131886120;
			
			public const int warning = 2131886794;
			
			public const int Wash_Required = 2131886121;
			
			public const int weak_password = 2131886795;
			
			public const int weight = 2131886796;
			
			public const int wrong_logcount = 2131886797;
			
			public const int wrong_ppl_fmo = 2131886798;
			
			public const int yard = 2131886799;
			
			public const int yard_management = 2131886800;
			
			public const int yes = 2131886801;
		}
	}
}

#pragma warning restore 1591

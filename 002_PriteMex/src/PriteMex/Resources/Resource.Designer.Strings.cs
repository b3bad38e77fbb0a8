#pragma warning disable 1591

namespace PriteMex {

	public partial class Resource {
		public partial class String {
			/// <summary>
			/// Each constant holds only an ID, not text. Pass it to an Android lookup such as
			/// GetString, and the string is read from the app's resources at runtime. Because
			/// consts are inlined, changing a number here only reaches callers that are recompiled
			/// against it.
			/// </summary>
			public const int abc_action_bar_home_description = 2131886080;
			public const int abc_action_bar_up_description = 2131886081;
			public const int abc_action_menu_overflow_description = 2131886082;
			public const int abc_action_mode_done = 2131886083;
			/// <summary>
			/// Declaration order is not numeric order. This entry is 2131886085 while the next
			/// line's is 2131886084, so code must refer to IDs by name and never derive one from
			/// its neighbour by adding or subtracting.
			/// </summary>
			public const int abc_activitychooserview_choose_application = 2131886085;
			public const int abc_activity_chooser_view_see_all = 2131886084;
			public const int abc_capital_off = 2131886086;
			public const int abc_capital_on = 2131886087;
			public const int abc_menu_alt_shortcut_label = 2131886088;
			public const int abc_menu_ctrl_shortcut_label = 2131886089;
			public const int abc_menu_delete_shortcut_label = 2131886090;
			public const int abc_menu_enter_shortcut_label = 2131886091;
			public const int abc_menu_function_shortcut_label = 2131886092;
			public const int abc_menu_meta_shortcut_label = 2131886093;
			public const int abc_menu_shift_shortcut_label = 2131886094;
			public const int abc_menu_space_shortcut_label = 2131886095;
			public const int abc_menu_sym_shortcut_label = 2131886096;
			public const int abc_prepend_shortcut_label = 2131886097;
			public const int abc_search_hint = 2131886098;
			public const int abc_searchview_description_clear = 2131886099;
			public const int abc_searchview_description_query = 2131886100;
			public const int abc_searchview_description_search = 2131886101;
			public const int abc_searchview_description_submit = 2131886102;
			public const int abc_searchview_description_voice = 2131886103;
			public const int abc_shareactionprovider_share_with = 2131886104;
			public const int abc_shareactionprovider_share_with_application = 2131886105;
			public const int abc_toolbar_collapse_description = 2131886106;
			public const int action_settings = 2131886107;
			public const int add_to_googlepay_button_content_description = 2131886108;
			public const int appbar_scrolling_view_behavior = 2131886110;
			public const int applovin_list_item_image_description = 2131886111;
			/// <summary>
			/// This is another place where the number drops below the line above: 2131886109
			/// follows 2131886111. Sorting or binary-searching this list by declaration position
			/// would give wrong results.
			/// </summary>
			public const int app_name = 2131886109;
			public const int book_with_googlepay_button_content_description = 2131886112;
			public const int bottomsheet_action_expand_halfway = 2131886114;
			public const int bottom_sheet_behavior = 2131886113;
			public const int buy_with_googlepay_button_content_description = 2131886115;
			public const int character_counter_content_description = 2131886116;
			public const int character_counter_overflowed_content_description = 2131886117;
			public const int character_counter_pattern = 2131886118;
			public const int checkout_with_googlepay_button_content_description = 2131886119;
			public const int chip_text = 2131886120;
			public const int clear_text_end_icon_content_description = 2131886121;
			public const int common_google_play_services_unknown_issue = 2131886122;
			public const int default_web_client_id = 2131886123;
			public const int donate_with_googlepay_button_content_description = 2131886124;
			public const int error_icon_content_description = 2131886125;
			public const int exposed_dropdown_menu_content_description = 2131886126;
			public const int fab_transformation_scrim_behavior = 2131886127;
			public const int fab_transformation_sheet_behavior = 2131886128;
			public const int gcm_defaultSenderId = 2131886129;
			public const int googlepay_button_content_description = 2131886134;
			/// <summary>
			/// Like the google_ and gcm_ entries around it, this constant carries only the resource
			/// ID. The value it names is not stored in this class and is fetched from resources by
			/// that ID when needed.
			/// </summary>
			public const int google_api_key = 2131886130;
			public const int google_app_id = 2131886131;
			public const int google_crash_reporting_api_key = 2131886132;
			public const int google_storage_bucket = 2131886133;
			/// <summary>
			/// An entry's name is the key callers compile against. Renaming a constant breaks every
			/// reference to it, while editing only its number silently changes which resource those
			/// references load.
			/// </summary>
			public const int hello = 2131886135;
			public const int hide_bottom_view_on_scroll_behavior = 2131886136;
			public const int icon_content_description = 2131886137;
			public const int item_view_role_description = 2131886138;
			public const int library_name = 2131886139;
			public const int material_clock_display_divider = 2131886140;
			public const int material_clock_toggle_content_description = 2131886141;
			public const int material_hour_selection = 2131886142;
			public const int material_hour_suffix = 2131886143;
			public const int material_minute_selection = 2131886144;
			public const int material_minute_suffix = 2131886145;
			public const int material_slider_range_end = 2131886146;
			public const int material_slider_range_start = 2131886147;
			public const int material_timepicker_am = 2131886148;
			public const int material_timepicker_clock_mode_description = 2131886149;
			public const int material_timepicker_hour = 2131886150;
			public const int material_timepicker_minute = 2131886151;
			public const int material_timepicker_pm = 2131886152;
			public const int material_timepicker_select_time = 2131886153;
			public const int material_timepicker_text_input_mode_description = 2131886154;
			public const int mtrl_badge_numberless_content_description = 2131886155;
			public const int mtrl_chip_close_icon_content_description = 2131886156;
			public const int mtrl_exceed_max_badge_number_content_description = 2131886157;
			public const int mtrl_exceed_max_badge_number_suffix = 2131886158;
			public const int mtrl_picker_a11y_next_month = 2131886159;
			public const int mtrl_picker_a11y_prev_month = 2131886160;
			public const int mtrl_picker_announce_current_selection = 2131886161;
			public const int mtrl_picker_cancel = 2131886162;
			public const int mtrl_picker_confirm = 2131886163;
			public const int mtrl_picker_date_header_selected = 2131886164;
			public const int mtrl_picker_date_header_title = 2131886165;
			public const int mtrl_picker_date_header_unselected = 2131886166;
			public const int mtrl_picker_day_of_week_column_header = 2131886167;
			public const int mtrl_picker_invalid_format = 2131886168;
			public const int mtrl_picker_invalid_format_example = 2131886169;
			public const int mtrl_picker_invalid_format_use = 2131886170;
			public const int mtrl_picker_invalid_range = 2131886171;
			public const int mtrl_picker_navigate_to_year_description = 2131886172;
			public const int mtrl_picker_out_of_range = 2131886173;
			public const int mtrl_picker_range_header_only_end_selected = 2131886174;
			public const int mtrl_picker_range_header_only_start_selected = 2131886175;
			public const int mtrl_picker_range_header_selected = 2131886176;
			public const int mtrl_picker_range_header_title = 2131886177;
			public const int mtrl_picker_range_header_unselected = 2131886178;
			public const int mtrl_picker_save = 2131886179;
			public const int mtrl_picker_text_input_date_hint = 2131886180;
			public const int mtrl_picker_text_input_date_range_end_hint = 2131886181;
			public const int mtrl_picker_text_input_date_range_start_hint = 2131886182;
			public const int mtrl_picker_text_input_day_abbr = 2131886183;
			public const int mtrl_picker_text_input_month_abbr = 2131886184;
			public const int mtrl_picker_text_input_year_abbr = 2131886185;
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131886186;
			public const int mtrl_picker_toggle_to_day_selection = 2131886187;
			public const int mtrl_picker_toggle_to_text_input_mode = 2131886188;
			public const int mtrl_picker_toggle_to_year_selection = 2131886189;
			/// <summary>
			/// The same mismatch appears here: order_with_googlepay_button_content_description sits
			/// between two mtrl_picker and overlay entries. Its ID 2131886190 continues the run
			/// from the line above, so neighbours are not always out of order, but nothing here
			/// guarantees they are in order.
			/// </summary>
			public const int order_with_googlepay_button_content_description = 2131886190;
			public const int overlay_content_description = 2131886191;
			public const int password_toggle_content_description = 2131886192;
			public const int path_password_eye = 2131886193;
			public const int path_password_eye_mask_strike_through = 2131886194;
			public const int path_password_eye_mask_visible = 2131886195;
			public const int path_password_strike_through = 2131886196;
			public const int pay_with_googlepay_button_content_description = 2131886197;
			public const int project_id = 2131886198;
			public const int realestate_broking_offers = 2131886199;
			public const int realestate_buy_offers = 2131886200;
			public const int realestate_captation_offers = 2131886201;
			public const int realestate_sell_offers = 2131886202;
			public const int search_menu_title = 2131886203;
			public const int status_bar_notification_info_overflow = 2131886204;
			public const int subscribe_with_googlepay_button_content_description = 2131886205;
			public const int text_content_description = 2131886206;
			/// <summary>
			/// Runs once per app domain, before the first access to a non-const static member or
			/// before the first instance is created. Reading a const such as String.app_name uses
			/// the inlined literal and does not by itself trigger this constructor.
			/// </summary>
			static String()
			{
				// Hands the update of resource ID values to the Android runtime. Placing the call
				// in the static constructor ties it to type initialization, so it happens at most
				// once for this type.
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// The empty private constructor stops code outside the class from creating instances.
			/// The class exists only to group the constants and carry the static initializer.
			/// </summary>
			private String()
			{
			}
		}

		public partial class Style {
			/// <summary>
			/// This follows the same pattern as String. Each of the two types calls UpdateIdValues
			/// during its own initialization, so if both are initialized the call is made twice,
			/// once per type.
			/// </summary>
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// As with String, this empty private constructor blocks instances from outside and
			/// leaves Style usable only through its static members.
			/// </summary>
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591

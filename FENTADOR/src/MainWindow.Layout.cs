/*
 * Builds the main window's entire control tree in code rather than from markup.
 * InitializeComponent creates each control through small factory helpers that set its Name and
 * attach its event handlers, then sets a few starting values. It then nests the controls into
 * rows, columns, tabs and hidden popup overlays, and assigns the result to the window's Content.
 * Controls must be named before they are placed, because placing an unlabeled button uses its name
 * as the caption.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace FENTADOR
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds every control in code rather than loading XAML; each element gets its Name so
        /// name-based lookups still match. The controls are placed in the window at the end.
        /// </summary>
        public void InitializeComponent()
        {
            // window: the arrow keys move the preview image
            KeyDown += Window_KeyDown;

            // title bar and file toolbar
            titlebar = Named<Grid>("titlebar");
            var titleLabel = new Label();
            titleLabel.MouseDoubleClick += Label_MouseDoubleClick;
            titlebar.Children.Add(titleLabel);
            btn_hide = Clicked<Button>("btn_hide", btn_hide_Click);
            btn_close = Clicked<Button>("btn_close", btn_close_Click);
            btn_chart = Clicked<Button>("btn_chart", btn_chart_Click);
            btn_last_folder = Clicked<Button>("btn_last_folder", btn_last_folder_Click);
            btn_open = Clicked<Button>("btn_open", btn_open_Click);
            btn_refresh = Clicked<Button>("btn_refresh", btn_refresh_Click);
            btn_clear = Clicked<Button>("btn_clear", btn_clear_Click);

            // image preview and margins
            labelWidth = Named<Label>("labelWidth");
            labelWidthMeasure = Named<Label>("labelWidthMeasure");
            labelHeight = Named<Label>("labelHeight");
            labelHeightMeasure = Named<Label>("labelHeightMeasure");
            imagePreview = Named<Grid>("imagePreview");
            tableBorder = Named<Rectangle>("tableBorder");
            // setImagePosition keeps the image inside this border.
            tableBorder.Width = TABLE_UI_WIDTH;
            tableBorder.Height = TABLE_UI_HEIGHT;
            table1 = Named<Table>("table1");
            imgPrintingPreview = Named<Image>("imgPrintingPreview");
            WirePreviewImage(imgPrintingPreview);
            printImageBorder = Named<Rectangle>("printImageBorder");
            printImageLeftMargin = Named<Rectangle>("printImageLeftMargin");
            printImageTopMargin = Named<Rectangle>("printImageTopMargin");
            arrows = Named<Grid>("arrows");
            arrows.MouseEnter += arrows_MouseEnter;
            arrows.MouseLeave += arrows_MouseLeave;
            arrows.MouseLeftButtonDown += arrows_MouseLeftButtonDown;
            // The arrows grid covers the table under the image: its clear background takes the
            // double-click beside the image, and the buttons sit at its edges. The arrows also
            // show while the pointer is over the image, which lies on the table.
            arrows.Background = System.Windows.Media.Brushes.Transparent;
            arrows.Width = TABLE_UI_WIDTH;
            arrows.Height = TABLE_UI_HEIGHT;
            arrows.Opacity = 0;
            imgPrintingPreview.MouseEnter += arrows_MouseEnter;
            imgPrintingPreview.MouseLeave += arrows_MouseLeave;
            btn_arrowUp = Clicked<Button>("btn_arrowUp", btn_arrowUp_Click);
            imageArrowUp = Named<Image>("imageArrowUp");
            btn_arrowDown = Clicked<Button>("btn_arrowDown", btn_arrowDown_Click);
            imageArrowDown = Named<Image>("imageArrowDown");
            btn_arrowLeft = Clicked<Button>("btn_arrowLeft", btn_arrowLeft_Click);
            imageArrowLeft = Named<Image>("imageArrowLeft");
            btn_arrowRight = Clicked<Button>("btn_arrowRight", btn_arrowRight_Click);
            imageArrowRight = Named<Image>("imageArrowRight");
            btn_arrowUp.HorizontalAlignment = btn_arrowDown.HorizontalAlignment = HorizontalAlignment.Center;
            btn_arrowUp.VerticalAlignment = VerticalAlignment.Top;
            btn_arrowDown.VerticalAlignment = VerticalAlignment.Bottom;
            btn_arrowLeft.VerticalAlignment = btn_arrowRight.VerticalAlignment = VerticalAlignment.Center;
            btn_arrowLeft.HorizontalAlignment = HorizontalAlignment.Left;
            btn_arrowRight.HorizontalAlignment = HorizontalAlignment.Right;
            topMargin = Clicked<Button>("topMargin", topMargin_Click);
            labelTopMargin = Named<Label>("labelTopMargin");
            labelTopMarginMeasure = Named<Label>("labelTopMarginMeasure");
            leftMargin = Clicked<Button>("leftMargin", leftMargin_Click);
            labelLeftMargin = Named<Label>("labelLeftMargin");
            labelLeftMarginMeasure = Named<Label>("labelLeftMarginMeasure");

            // copies and job list
            combobox_direction = Named<ComboBox>("combobox_direction");
            // The directions PrintJobProcessor accepts; "Uni F" is also the job XML's default.
            combobox_direction.ItemsSource = new[] { "Bi", "Uni F", "Uni R" };
            combobox_direction.SelectedIndex = 1;
            set_copy = Clicked<Button>("set_copy", Set_copy_Click);
            label_copy = Named<Label>("label_copy");
            label_copy.Content = "1";
            btn_add_joblist = Clicked<Button>("btn_add_joblist", btn_add_joblist_Click);
            label_path = Named<Label>("label_path");
            btn_order_name = Clicked<Button>("btn_order_name", btn_order_name_Click);
            btn_order_resolution = Clicked<Button>("btn_order_resolution", btn_order_resolution_Click);
            btn_order_date = Clicked<Button>("btn_order_date", btn_order_date_Click);
            listview_folder = Named<ListView>("listview_folder");
            listview_folder.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(listview_folder_ScrollChanged));
            main_tabcontrol = Named<TabControl>("main_tabcontrol");
            main_tabcontrol.SelectionChanged += TabControl_SelectionChanged;

            // print tab
            tabitem_print = Named<TabItem>("tabitem_print");
            label_elapsed_time = Named<Label>("label_elapsed_time");
            label_elapsed_time.Content = "";
            label_last_elapsed_time = Named<Label>("label_last_elapsed_time");
            copy_count = Named<StackPanel>("copy_count");
            label_current_copy = Named<Label>("label_current_copy");
            label_total_copy = Named<Label>("label_total_copy");
            label_info_name = Named<Label>("label_info_name");
            label_info_w_h = Named<Label>("label_info_w_h");
            label_info_resolution = Named<Label>("label_info_resolution");
            label_info_margin = Named<Label>("label_info_margin");
            stack_colors = Named<StackPanel>("stack_colors");
            image_colors_k = Named<Image>("image_colors_k");
            image_colors_c = Named<Image>("image_colors_c");
            image_colors_m = Named<Image>("image_colors_m");
            image_colors_y = Named<Image>("image_colors_y");
            image_colors_w1 = Named<Image>("image_colors_w1");
            image_colors_w2 = Named<Image>("image_colors_w2");
            image_colors_w3 = Named<Image>("image_colors_w3");
            image_colors_w4 = Named<Image>("image_colors_w4");
            table1Border = Named<Rectangle>("table1Border");
            table1Preview = Named<Grid>("table1Preview");
            imgTable1Preview = Named<Image>("imgTable1Preview");
            WirePreviewImage(imgTable1Preview);
            table1ImageBorder = Named<Rectangle>("table1ImageBorder");
            table1ImageProgress = Named<Rectangle>("table1ImageProgress");
            table1ImageLeftMargin = Named<Rectangle>("table1ImageLeftMargin");
            table1ImageTopMargin = Named<Rectangle>("table1ImageTopMargin");
            btn_play = Clicked<Button>("btn_play", btn_message_Click);
            btn_pause = Clicked<Button>("btn_pause", btn_message_Click);
            btn_cancel = Clicked<Button>("btn_cancel", btn_message_Click);
            // Nothing prints yet: startPrint enables these, and "done" disables them again.
            btn_pause.IsEnabled = false;
            btn_cancel.IsEnabled = false;
            image_joblist_preview = Named<Image>("image_joblist_preview");
            lvDataBinding = Named<ListView>("lvDataBinding");

            // ink level tab: servo, jogging and sensors
            tabitem_inklevel = Named<TabItem>("tabitem_inklevel");
            btn_all_servo_connect = Clicked<Button>("btn_all_servo_connect", Btn_all_servo_connect_Click);
            image_all_servo_connect = Named<Image>("image_all_servo_connect");
            btn_homecheck_all = Clicked<Button>("btn_homecheck_all", Btn_homecheck_all_Click);
            radio_motion_jog = Clicked<RadioButton>("radio_motion_jog", Radio_motion_jog_Click);
            radio_motion_distance = Clicked<RadioButton>("radio_motion_distance", Radio_motion_distance_Click);
            textbox_distanceCarriage = NumberBox("textbox_distanceCarriage");
            textbox_distanceCarriage.TextChanged += textbox_distanceCarriage_TextChanged;
            textbox_distanceFeed = NumberBox("textbox_distanceFeed");
            textbox_distanceFeed.TextChanged += textbox_distanceFeed_TextChanged;
            rect_distance_cover = Named<Rectangle>("rect_distance_cover");
            btn_cleaning = Clicked<Button>("btn_cleaning", Btn_maintenance_cleaning_Click);
            btn_spit = Clicked<Button>("btn_spit", btn_maintenance_spit_Click);
            motion_jog = Named<Grid>("motion_jog");
            btn_motion_jog_arrowUp1 = Pressed("btn_motion_jog_arrowUp1", btn_motion_jog_arrowUp1_PreviewMouseDown, btn_motion_jog_arrowUp1_PreviewMouseUp);
            btn_motion_jog_arrowDown1 = Pressed("btn_motion_jog_arrowDown1", btn_motion_jog_arrowDown1_PreviewMouseDown, btn_motion_jog_arrowDown1_PreviewMouseUp);
            btn_motion_jog_arrowLeft = Pressed("btn_motion_jog_arrowLeft", btn_motion_jog_arrowLeft_PreviewMouseDown, btn_motion_jog_arrowLeft_PreviewMouseUp);
            btn_motion_jog_arrowRight = Pressed("btn_motion_jog_arrowRight", btn_motion_jog_arrowRight_PreviewMouseDown, btn_motion_jog_arrowRight_PreviewMouseUp);
            btn_motion_jog_home = Clicked<Button>("btn_motion_jog_home", btn_motion_jog_home_Click);
            btn_wiper_in = Clicked<Button>("btn_wiper_in", btn_wiper_in_Click);
            btn_wiper_out = Clicked<Button>("btn_wiper_out", btn_wiper_out_Click);
            btn_table_in = Clicked<Button>("btn_table_in", btn_table_in_Click);
            btn_table_out = Clicked<Button>("btn_table_out", btn_table_out_Click);
            btn_b1_up = Pressed("btn_b1_up", Btn_motion_b1_up_PreviewMouseDown, Btn_motion_b1_up_PreviewMouseUp);
            image_b1_up = Named<Image>("image_b1_up");
            btn_b1_down = Pressed("btn_b1_down", Btn_motion_b1_down_PreviewMouseDown, Btn_motion_b1_down_PreviewMouseUp);
            image_b1_down = Named<Image>("image_b1_down");
            btn_b1_up_tic = Clicked<Button>("btn_b1_up_tic", Btn_motion_b1_up_tic_Click);
            image_b1_up_tic = Named<Image>("image_b1_up_tic");
            btn_b1_down_tic = Clicked<Button>("btn_b1_down_tic", Btn_motion_b1_down_tic_Click);
            image_b1_down_tic = Named<Image>("image_b1_down_tic");
            btn_autoscan = Clicked<Button>("btn_autoscan", btn_autoscan_Click);
            motion = Named<Grid>("motion");
            ellipse_yg_alarm = Named<Ellipse>("ellipse_yg_alarm");
            ellipse_yg_home = Named<Ellipse>("ellipse_yg_home");
            ellipse_yg_home_limit = Named<Ellipse>("ellipse_yg_home_limit");
            ellipse_yg_end_limit = Named<Ellipse>("ellipse_yg_end_limit");
            ellipse_yg_up = Named<Ellipse>("ellipse_yg_up");
            ellipse_yg_down = Named<Ellipse>("ellipse_yg_down");
            ellipse_yg_top = Named<Ellipse>("ellipse_yg_top");
            ellipse_x_alarm = Named<Ellipse>("ellipse_x_alarm");
            ellipse_x_home = Named<Ellipse>("ellipse_x_home");
            ellipse_x_home_limit = Named<Ellipse>("ellipse_x_home_limit");
            ellipse_x_end_limit = Named<Ellipse>("ellipse_x_end_limit");
            ellipse_capping_up = Named<Ellipse>("ellipse_capping_up");
            ellipse_capping_down = Named<Ellipse>("ellipse_capping_down");
            ellipse_wiper_home = Named<Ellipse>("ellipse_wiper_home");
            ellipse_wiper_end = Named<Ellipse>("ellipse_wiper_end");
            version = Named<Grid>("version");
            label_sw_version = Named<Label>("label_sw_version");
            label_fw_version = Named<Label>("label_fw_version");
            label_serial = Named<Label>("label_serial");

            // maintenance tab
            tabitem_maintenance = Named<TabItem>("tabitem_maintenance");
            textbox_forward_k = NumberBox("textbox_forward_k");
            textbox_forward_c = NumberBox("textbox_forward_c");
            textbox_forward_m = NumberBox("textbox_forward_m");
            textbox_forward_y = NumberBox("textbox_forward_y");
            radio_adjustment_forward_600 = Clicked<RadioButton>("radio_adjustment_forward_600", Radio_adjustment_forward_600_Click);
            radio_adjustment_forward_1200 = Clicked<RadioButton>("radio_adjustment_forward_1200", Radio_adjustment_forward_1200_Click);
            btn_maintenance_set_default_forward = Clicked<Button>("btn_maintenance_set_default_forward", Btn_maintenance_set_default_forward_Click);
            textbox_reverse_k = NumberBox("textbox_reverse_k");
            textbox_reverse_c = NumberBox("textbox_reverse_c");
            textbox_reverse_m = NumberBox("textbox_reverse_m");
            textbox_reverse_y = NumberBox("textbox_reverse_y");
            radio_adjustment_reverse_600 = Clicked<RadioButton>("radio_adjustment_reverse_600", Radio_adjustment_reverse_600_Click);
            radio_adjustment_reverse_1200 = Clicked<RadioButton>("radio_adjustment_reverse_1200", Radio_adjustment_reverse_1200_Click);
            btn_maintenance_set_default_reverse = Clicked<Button>("btn_maintenance_set_default_reverse", Btn_maintenance_set_default_reverse_Click);
            textbox_bi_offset = NumberBox("textbox_bi_offset");
            radio_adjustment_bi_offset_600 = Clicked<RadioButton>("radio_adjustment_bi_offset_600", Radio_adjustment_bi_offset_600_Click);
            radio_adjustment_bi_offset_1200 = Clicked<RadioButton>("radio_adjustment_bi_offset_1200", Radio_adjustment_bi_offset_1200_Click);
            textbox_feeding_adjustment = NumberBox("textbox_feeding_adjustment");
            radio_adjustment_feed_600 = Clicked<RadioButton>("radio_adjustment_feed_600", Radio_adjustment_feed_600_Click);
            radio_adjustment_feed_1200 = Clicked<RadioButton>("radio_adjustment_feed_1200", Radio_adjustment_feed_1200_Click);
            radio_adjustment_feed_1800 = Clicked<RadioButton>("radio_adjustment_feed_1800", Radio_adjustment_feed_1800_Click);
            radio_adjustment_feed_2400 = Clicked<RadioButton>("radio_adjustment_feed_2400", Radio_adjustment_feed_2400_Click);
            textbox_mechanic_offset_x1 = NumberBox("textbox_mechanic_offset_x1");
            textbox_mechanic_offset_x1.LostFocus += saveMechanicalOffsetSetting;
            textbox_mechanic_offset_y1 = NumberBox("textbox_mechanic_offset_y1");
            textbox_mechanic_offset_y1.LostFocus += saveMechanicalOffsetSetting;
            tb_spit_time = NumberBox("tb_spit_time");
            tb_spit_time.TextChanged += tb_spit_time_TextChanged;
            tb_spit_time.LostFocus += tb_spit_time_LostFocus;
            btn_maintenance_spit = Clicked<Button>("btn_maintenance_spit", btn_maintenance_spit_Click);
            cb_purge_time = Named<ComboBox>("cb_purge_time");
            // Whole seconds, since the purge time is read with int.Parse.
            cb_purge_time.ItemsSource = new[] { "1", "2", "3", "4", "5" };
            cb_purge_time.SelectedIndex = 0;
            btn_maintenance_cleaning = Clicked<Button>("btn_maintenance_cleaning", Btn_maintenance_cleaning_Click);
            cb_auto_cleaning = Clicked<CheckBox>("cb_auto_cleaning", cb_auto_cleaning_Click);
            tb_auto_cleaning_interval = NumberBox("tb_auto_cleaning_interval");
            tb_auto_cleaning_interval.LostFocus += tb_auto_cleaning_interval_LostFocus;
            cb_topsensor = Named<CheckBox>("cb_topsensor");
            cb_slow_mode = Clicked<CheckBox>("cb_slow_mode", cb_slow_mode_Click);
            cb_home_spit = Clicked<CheckBox>("cb_home_spit", cb_home_spit_Click);
            tb_pre_spit_time = NumberBox("tb_pre_spit_time");
            tb_pre_spit_time.LostFocus += tb_pre_spit_time_LostFocus;
            textbox_maintenance_filepath = Named<TextBox>("textbox_maintenance_filepath");
            btn_maintenance_load = Clicked<Button>("btn_maintenance_load", Btn_maintenance_load_Click);
            btn_maintenance_save = Clicked<Button>("btn_maintenance_save", Btn_maintenance_save_Click);

            // setup tab
            tabitem_setup = Named<TabItem>("tabitem_setup");
            tb_head_voltage_k = Named<TextBox>("tb_head_voltage_k");
            tb_head_voltage_c = Named<TextBox>("tb_head_voltage_c");
            tb_head_voltage_m = Named<TextBox>("tb_head_voltage_m");
            tb_head_voltage_y = Named<TextBox>("tb_head_voltage_y");
            // The voltages are read with float.Parse; 0 is the code's own default for them.
            tb_head_voltage_k.Text = "0";
            tb_head_voltage_c.Text = "0";
            tb_head_voltage_m.Text = "0";
            tb_head_voltage_y.Text = "0";
            btn_setup_burnin_test = Clicked<Button>("btn_setup_burnin_test", btn_printtest_start_Click);
            btn_setup_counter_test = Clicked<Button>("btn_setup_counter_test", btn_printtest_start_Click);
            btn_setup_alignment_test = Clicked<Button>("btn_setup_alignment_test", btn_printtest_start_Click);
            textbox_adjustment_x = Named<TextBox>("textbox_adjustment_x");
            textbox_adjustment_y = Named<TextBox>("textbox_adjustment_y");
            textbox_adjustment_b = Named<TextBox>("textbox_adjustment_b");
            textbox_adjustment_wiper = Named<TextBox>("textbox_adjustment_wiper");
            radio_measure_mm = Clicked<RadioButton>("radio_measure_mm", Radio_measure_mm_Click);
            radio_measure_inch = Clicked<RadioButton>("radio_measure_inch", Radio_measure_inch_Click);
            checkbox_enable_data = Clicked<CheckBox>("checkbox_enable_data", checkbox_enable_data_Click);
            checkbox_enable_motion = Clicked<CheckBox>("checkbox_enable_motion", checkbox_enable_motion_Click);
            // Both settings start enabled (the constructor sets them), and startPrint reads the box.
            checkbox_enable_data.IsChecked = true;
            checkbox_enable_motion.IsChecked = true;
            checkbox_head_test = Clicked<CheckBox>("checkbox_head_test", checkbox_head_test_Click);
            checkbox_amp_test = Clicked<CheckBox>("checkbox_amp_test", checkbox_amp_test_Click);
            btn_maintenance_usb_on = Clicked<Button>("btn_maintenance_usb_on", Btn_maintenance_usb_on_Click);
            btn_maintenance_usb_off = Clicked<Button>("btn_maintenance_usb_off", Btn_maintenance_usb_off_Click);
            checkbox_enable_all = Clicked<CheckBox>("checkbox_enable_all", Checkbox_enable_Checked);
            checkbox_enable_k = Clicked<CheckBox>("checkbox_enable_k", Checkbox_enable_Checked);
            checkbox_enable_c = Clicked<CheckBox>("checkbox_enable_c", Checkbox_enable_Checked);
            checkbox_enable_m = Clicked<CheckBox>("checkbox_enable_m", Checkbox_enable_Checked);
            checkbox_enable_y = Clicked<CheckBox>("checkbox_enable_y", Checkbox_enable_Checked);
            // Every head starts enabled, as the setting's HeadDisable of 0 says.
            checkbox_enable_all.IsChecked = true;
            checkbox_enable_k.IsChecked = true;
            checkbox_enable_c.IsChecked = true;
            checkbox_enable_m.IsChecked = true;
            checkbox_enable_y.IsChecked = true;
            tb_setup_waveform_k = Named<TextBox>("tb_setup_waveform_k");
            tb_setup_waveform_c = Named<TextBox>("tb_setup_waveform_c");
            tb_setup_waveform_m = Named<TextBox>("tb_setup_waveform_m");
            tb_setup_waveform_y = Named<TextBox>("tb_setup_waveform_y");
            btn_setup_waveform_open = Clicked<Button>("btn_setup_waveform_open", btn_setup_waveform_open_Click);
            btn_setup_waveform_edit = Clicked<Button>("btn_setup_waveform_edit", btn_setup_waveform_edit_Click);
            btn_setup_waveform_apply = Clicked<Button>("btn_setup_waveform_apply", btn_setup_waveform_apply_Click);
            grid_direct = Named<Grid>("grid_direct");
            tb_direct = Named<TextBox>("tb_direct");
            btn_direct = Clicked<Button>("btn_direct", btn_direct_Click);
            btn_setup_load = Clicked<Button>("btn_setup_load", btn_printtest_start_Click);
            btn_setup_save = Clicked<Button>("btn_setup_save", btn_printtest_start_Click);
            btn_setup_apply = Clicked<Button>("btn_setup_apply", btn_printtest_start_Click);
            grid_setup_pw = Named<Grid>("grid_setup_pw");
            pwbox_setup_pw = Named<PasswordBox>("pwbox_setup_pw");
            pwbox_setup_pw.KeyDown += pwbox_setup_pw_KeyDown;
            btn_setup_pw_ok = Clicked<Button>("btn_setup_pw_ok", btn_setup_pw_ok_Click);

            // advanced tab
            tabitem_advanced = Named<TabItem>("tabitem_advanced");
            btn_advanced_counter1_reset = Clicked<Button>("btn_advanced_counter1_reset", btn_advanced_export_Click);
            btn_advanced_counter2_reset = Clicked<Button>("btn_advanced_counter2_reset", btn_advanced_export_Click);
            btn_advanced_export = Clicked<Button>("btn_advanced_export", btn_advanced_export_Click);
            listview_error_log = Named<ListView>("listview_error_log");
            grid_advanced_pw = Named<Grid>("grid_advanced_pw");
            pwbox_advanced_pw = Named<PasswordBox>("pwbox_advanced_pw");
            pwbox_advanced_pw.KeyDown += pwbox_advanced_pw_KeyDown;
            btn_advanced_pw_ok = Clicked<Button>("btn_advanced_pw_ok", btn_advanced_pw_ok_Click);

            // log tabs
            tabitem_joblog = Named<TabItem>("tabitem_joblog");
            btn_job_log_delete = Clicked<Button>("btn_job_log_delete", btn_job_log_delete_Click);
            btn_job_log_save = Clicked<Button>("btn_job_log_save", btn_job_log_save_Click);
            textbox_jobLog = Named<TextBox>("textbox_jobLog");
            tabitem_systemlog = Named<TabItem>("tabitem_systemlog");
            btn_system_log_delete = Clicked<Button>("btn_system_log_delete", btn_system_log_delete_Click);
            btn_system_log_save = Clicked<Button>("btn_system_log_save", btn_system_log_save_Click);
            textbox_systemLog = Named<TextBox>("textbox_systemLog");

            // motion tab
            tabitem_motion = Named<TabItem>("tabitem_motion");
            tabcontrol_motion = Named<TabControl>("tabcontrol_motion");
            Encoder = Named<Grid>("Encoder");
            labelEncoderX = Named<Label>("labelEncoderX");
            labelEncoderY1 = Named<Label>("labelEncoderY1");
            labelEncoderY2 = Named<Label>("labelEncoderY2");

            btn_x_servo_connect = Clicked<Button>("btn_x_servo_connect", Btn_x_servo_connect_Click);
            image_x_servo_connect = Named<Image>("image_x_servo_connect");
            btn_motion_axisx_home = Clicked<Button>("btn_motion_axisx_home", Btn_motion_axisx_home_Click);
            btn_motion_axisx_arrowLeft = Clicked<Button>("btn_motion_axisx_arrowLeft", btn_motion_axisx_arrowLeft_Click);
            btn_motion_axisx_arrowRight = Clicked<Button>("btn_motion_axisx_arrowRight", btn_motion_axisx_arrowRight_Click);
            btn_motion_axisx_repeat = Clicked<Button>("btn_motion_axisx_repeat", btn_motion_axisx_repeat_Click);
            image_motion_axisx_repeat = Named<Image>("image_motion_axisx_repeat");
            textbox_axisxVelocity = NumberBox("textbox_axisxVelocity");
            textbox_axisxAccDec = NumberBox("textbox_axisxAccDec");
            textbox_axisxStart = NumberBox("textbox_axisxStart");
            textbox_axisxEnd = NumberBox("textbox_axisxEnd");
            // Axis values go to the board as typed. X and Y take the print job's default velocity
            // and acceleration and run from 0 to the carriage end (1904) and feed limit (350).
            textbox_axisxVelocity.Text = "320";
            textbox_axisxAccDec.Text = "20";
            textbox_axisxStart.Text = "0";
            textbox_axisxEnd.Text = "1904";

            btn_y_servo_connect = Clicked<Button>("btn_y_servo_connect", Btn_y_servo_connect_Click);
            image_y_servo_connect = Named<Image>("image_y_servo_connect");
            btn_motion_axisy_home = Clicked<Button>("btn_motion_axisy_home", Btn_motion_axisy_home_Click);
            btn_motion_y_up = Pressed("btn_motion_y_up", Btn_motion_b2_up_PreviewMouseDown, Btn_motion_b2_up_PreviewMouseUp);
            image_motion_y_up = Named<Image>("image_motion_y_up");
            btn_motion_y_down = Pressed("btn_motion_y_down", Btn_motion_b2_down_PreviewMouseDown, Btn_motion_b2_down_PreviewMouseUp);
            image_motion_y_down = Named<Image>("image_motion_y_down");
            btn_motion_y_up_tic = Clicked<Button>("btn_motion_y_up_tic", Btn_motion_b2_up_tic_Click);
            image_motion_y_up_tic = Named<Image>("image_motion_y_up_tic");
            btn_motion_y_down_tic = Clicked<Button>("btn_motion_y_down_tic", Btn_motion_b2_down_tic_Click);
            image_motion_y_down_tic = Named<Image>("image_motion_y_down_tic");
            textbox_axisyVelocity = NumberBox("textbox_axisyVelocity");
            textbox_axisyAccDec = NumberBox("textbox_axisyAccDec");
            textbox_axisyStart = NumberBox("textbox_axisyStart");
            textbox_axisyEnd = NumberBox("textbox_axisyEnd");
            textbox_axisyVelocity.Text = "60";
            textbox_axisyAccDec.Text = "2";
            textbox_axisyStart.Text = "0";
            textbox_axisyEnd.Text = "350";
            btn_motion_axisy_arrowUp = Clicked<Button>("btn_motion_axisy_arrowUp", btn_motion_axisy_arrowUp_Click);
            btn_motion_axisy_repeat = Clicked<Button>("btn_motion_axisy_repeat", btn_motion_axisy_repeat_Click);
            image_motion_axisy_repeat = Named<Image>("image_motion_axisy_repeat");
            btn_motion_axisy_arrowDown = Clicked<Button>("btn_motion_axisy_arrowDown", btn_motion_axisy_arrowDown_Click);

            btn_b_servo_connect = Clicked<Button>("btn_b_servo_connect", Btn_b_servo_connect_Click);
            image_b_servo_connect = Named<Image>("image_b_servo_connect");
            btn_motion_axisb_home = Clicked<Button>("btn_motion_axisb_home", Btn_motion_axisb_home_Click);
            btn_motion_b_up = Pressed("btn_motion_b_up", Btn_motion_b1_up_PreviewMouseDown, Btn_motion_b1_up_PreviewMouseUp);
            image_motion_b_up = Named<Image>("image_motion_b_up");
            btn_motion_b_down = Pressed("btn_motion_b_down", Btn_motion_b1_down_PreviewMouseDown, Btn_motion_b1_down_PreviewMouseUp);
            image_motion_b_down = Named<Image>("image_motion_b_down");
            btn_motion_b_up_tic = Clicked<Button>("btn_motion_b_up_tic", Btn_motion_b1_up_tic_Click);
            image_motion_b_up_tic = Named<Image>("image_motion_b_up_tic");
            btn_motion_b_down_tic = Clicked<Button>("btn_motion_b_down_tic", Btn_motion_b1_down_tic_Click);
            image_motion_b_down_tic = Named<Image>("image_motion_b_down_tic");
            textbox_axisbVelocity = NumberBox("textbox_axisbVelocity");
            textbox_axisbAccDec = NumberBox("textbox_axisbAccDec");
            textbox_axisbStart = NumberBox("textbox_axisbStart");
            textbox_axisbEnd = NumberBox("textbox_axisbEnd");
            // No B range is known, so B takes Y's velocity and acceleration and does not travel.
            textbox_axisbVelocity.Text = "60";
            textbox_axisbAccDec.Text = "2";
            textbox_axisbStart.Text = "0";
            textbox_axisbEnd.Text = "0";
            btn_motion_axisb_arrowUp = Clicked<Button>("btn_motion_axisb_arrowUp", btn_motion_axisb_arrowUp_Click);
            btn_motion_axisb_repeat = Clicked<Button>("btn_motion_axisb_repeat", btn_motion_axisb_repeat_Click);
            image_motion_axisb_repeat = Named<Image>("image_motion_axisb_repeat");
            btn_motion_axisb_arrowDown = Clicked<Button>("btn_motion_axisb_arrowDown", btn_motion_axisb_arrowDown_Click);

            textbox_motion_printtest_left_margin = Named<TextBox>("textbox_motion_printtest_left_margin");
            textbox_motion_printtest_top_margin = Named<TextBox>("textbox_motion_printtest_top_margin");
            textbox_motion_printtest_x = Named<TextBox>("textbox_motion_printtest_x");
            textbox_motion_printtest_y = Named<TextBox>("textbox_motion_printtest_y");
            textbox_motion_printtest_pass = Named<TextBox>("textbox_motion_printtest_pass");
            label_printtest_resolution = Named<Label>("label_printtest_resolution");
            btn_printtest_start = Clicked<Button>("btn_printtest_start", btn_printtest_start_Click);
            btn_printtest_stop = Clicked<Button>("btn_printtest_stop", btn_printtest_stop_Click);
            btn_printtest_pos = Clicked<Button>("btn_printtest_pos", btn_printtest_pos_Click);
            btn_printtest_spit = Clicked<Button>("btn_printtest_spit", btn_printtest_spit_Click);
            btn_printtest_suction = Clicked<Button>("btn_printtest_suction", btn_printtest_suction_Click);

            // status bar
            label_status = Named<Label>("label_status");
            ellipse_wasabi_tx = Named<Ellipse>("ellipse_wasabi_tx");
            ellipse_wasabi_rx = Named<Ellipse>("ellipse_wasabi_rx");
            ellipse_wasabi_connect = Named<Ellipse>("ellipse_wasabi_connect");
            label_date = Named<Label>("label_date");

            // waveform popup
            waveform_popup = Named<Grid>("waveform_popup");
            label_waveform_popup_title = Named<Label>("label_waveform_popup_title");
            label_waveform_popup_title.Content = "Apply Waveform";
            cb_waveform_k = Named<CheckBox>("cb_waveform_k");
            cb_waveform_m = Named<CheckBox>("cb_waveform_m");
            cb_waveform_c = Named<CheckBox>("cb_waveform_c");
            cb_waveform_y = Named<CheckBox>("cb_waveform_y");
            btn_waveform_popup_ok = Clicked<Button>("btn_waveform_popup_ok", btn_waveform_popup_ok_Click);
            btn_waveform_popup_cancel = Clicked<Button>("btn_waveform_popup_cancel", btn_waveform_popup_cancel_Click);

            // message and select popups
            message_popup = Named<Grid>("message_popup");
            label_message_popup_title = Named<Label>("label_message_popup_title");
            textblock_message_popup = Named<TextBlock>("textblock_message_popup");
            btn_message_popup_ok = Clicked<Button>("btn_message_popup_ok", btn_message_popup_ok_Click);
            select_popup = Named<Grid>("select_popup");
            label_select_popup_title = Named<Label>("label_select_popup_title");
            textblock_select_popup = Named<TextBlock>("textblock_select_popup");
            btn_select_popup_1 = Named<Button>("btn_select_popup_1");
            btn_select_popup_2 = Named<Button>("btn_select_popup_2");
            LoadingSpinner = Named<FENTADOR.Control.LoadingAnimation>("LoadingSpinner");
            LoadingSpinner.Visibility = Visibility.Hidden;

            // progress popup
            progress_popup = Named<Grid>("progress_popup");
            label_progress_title = Named<Label>("label_progress_title");
            progressbar_bg = Named<Rectangle>("progressbar_bg");
            progressbar = Named<Rectangle>("progressbar");
            label_progress = Named<Label>("label_progress");

            // initialization popup
            init_popup = Named<Grid>("init_popup");
            label_init_title = Named<Label>("label_init_title");
            label_init_title.Content = "Initialization";
            btn_init_close = Clicked<Button>("btn_init_close", btn_init_close_Click);
            ellipse_wasabi_connection = Named<Ellipse>("ellipse_wasabi_connection");
            ellipse_usb_connection = Named<Ellipse>("ellipse_usb_connection");
            ellipse_servo = Named<Ellipse>("ellipse_servo");
            ellipse_home_check = Named<Ellipse>("ellipse_home_check");
            ellipse_alarm = Named<Ellipse>("ellipse_alarm");
            ellipse_limit = Named<Ellipse>("ellipse_limit");
            label_init_text = Named<Label>("label_init_text");
            btn_init_ok = Clicked<Button>("btn_init_ok", btn_init_ok_Click);
            btn_init_ok.Visibility = Visibility.Hidden;

            // serial number popup
            serial_popup = Named<Grid>("serial_popup");
            label_serial_title = Named<Label>("label_serial_title");
            label_serial_title.Content = "Serial Number";
            tb_serial = Named<TextBox>("tb_serial");
            label_serial_alert = Named<Label>("label_serial_alert");
            label_serial_alert.Content = "The serial number must be 11 characters.";
            label_serial_alert.Visibility = Visibility.Hidden;
            btn_serial_ok = Clicked<Button>("btn_serial_ok", btn_serial_ok_Click);
            btn_serial_cancel = Clicked<Button>("btn_serial_cancel", btn_serial_cancel_Click);

            // the two lists; each job row has its own delete button
            listview_folder.View = Columns("Name", "ResolutionText", "Size", "Date");
            var jobColumns = Columns("Name", "ResolutionText", "Size", "Date");
            var delete = new FrameworkElementFactory(typeof(Button), "btn_joblist_delete");
            delete.SetValue(ContentControl.ContentProperty, "btn_joblist_delete");
            delete.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Btn_joblist_delete_Click));
            jobColumns.Columns.Add(new GridViewColumn { CellTemplate = new DataTemplate { VisualTree = delete } });
            lvDataBinding.View = jobColumns;
            listview_error_log.View = Columns("No", "Date", "Time", "Event", "Status", "Contents", "Detail");

            // The previews' image, borders and margin marks are moved by their Margin from the
            // preview's top left corner.
            foreach (var element in new FrameworkElement[] { imagePreview, arrows, imgPrintingPreview, printImageBorder, printImageLeftMargin, printImageTopMargin,
                table1Preview, imgTable1Preview, table1ImageBorder, table1ImageProgress, table1ImageLeftMargin, table1ImageTopMargin })
            {
                element.HorizontalAlignment = HorizontalAlignment.Left;
                element.VerticalAlignment = VerticalAlignment.Top;
            }

            // placement: title bar on top, status bar below, the file panel on the left, the tabs
            // in the rest, and the popups over all of it
            Add(titlebar, Add(new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right }, btn_hide, btn_close));
            var files = Add(new DockPanel(),
                Docked(Row(btn_chart, btn_last_folder, btn_open, btn_refresh, btn_clear), Dock.Top),
                Docked(label_path, Dock.Top),
                Docked(Row(btn_order_name, btn_order_resolution, btn_order_date), Dock.Top),
                Docked(Add(new StackPanel(),
                    Row(labelWidth, labelWidthMeasure, labelHeight, labelHeightMeasure),
                    Add(imagePreview, tableBorder, table1,
                        Add(arrows, btn_arrowUp, imageArrowUp, btn_arrowDown, imageArrowDown, btn_arrowLeft, imageArrowLeft, btn_arrowRight, imageArrowRight),
                        imgPrintingPreview, printImageBorder, printImageLeftMargin, printImageTopMargin),
                    Row(topMargin, labelTopMargin, labelTopMarginMeasure, leftMargin, labelLeftMargin, labelLeftMarginMeasure),
                    Row(combobox_direction, set_copy, label_copy, btn_add_joblist)), Dock.Bottom),
                listview_folder);

            main_tabcontrol.Items.Add(Tab(tabitem_print, Column(
                label_elapsed_time, label_last_elapsed_time, Add(copy_count, label_current_copy, label_total_copy),
                label_info_name, label_info_w_h, label_info_resolution, label_info_margin,
                Add(stack_colors, image_colors_k, image_colors_c, image_colors_m, image_colors_y, image_colors_w1, image_colors_w2, image_colors_w3, image_colors_w4),
                Add(table1Preview, table1Border, imgTable1Preview, table1ImageBorder, table1ImageProgress, table1ImageLeftMargin, table1ImageTopMargin),
                Row(btn_play, btn_pause, btn_cancel), image_joblist_preview, lvDataBinding)));

            main_tabcontrol.Items.Add(Tab(tabitem_inklevel, Column(
                Row(btn_all_servo_connect, image_all_servo_connect, btn_homecheck_all),
                Row(radio_motion_jog, radio_motion_distance),
                Add(new Grid(), Add(new StackPanel(), textbox_distanceCarriage, textbox_distanceFeed), rect_distance_cover),
                Row(btn_cleaning, btn_spit),
                Add(motion_jog, Row(btn_motion_jog_arrowUp1, btn_motion_jog_arrowDown1, btn_motion_jog_arrowLeft, btn_motion_jog_arrowRight, btn_motion_jog_home)),
                Row(btn_wiper_in, btn_wiper_out, btn_table_in, btn_table_out),
                Row(Clicked<Button>("btn_cappingUp", btn_cappingUp_Click), Clicked<Button>("btn_cappingDown", btn_cappingDown_Click)),
                Row(btn_b1_up, image_b1_up, btn_b1_down, image_b1_down, btn_b1_up_tic, image_b1_up_tic, btn_b1_down_tic, image_b1_down_tic),
                Row(btn_autoscan, Clicked<Button>("btn_autoscan_b2", btn_autoscan_b2_Click)),
                Add(motion, Row(ellipse_yg_alarm, ellipse_yg_home, ellipse_yg_home_limit, ellipse_yg_end_limit, ellipse_yg_up, ellipse_yg_down, ellipse_yg_top,
                    ellipse_x_alarm, ellipse_x_home, ellipse_x_home_limit, ellipse_x_end_limit, ellipse_capping_up, ellipse_capping_down, ellipse_wiper_home, ellipse_wiper_end)),
                Add(version, Row(label_sw_version, label_fw_version, label_serial)))));

            // Each group of radio buttons gets its own row, since radio buttons sharing a parent
            // exclude each other.
            main_tabcontrol.Items.Add(Tab(tabitem_maintenance, Column(
                Row(textbox_forward_k, textbox_forward_c, textbox_forward_m, textbox_forward_y, radio_adjustment_forward_600, radio_adjustment_forward_1200, btn_maintenance_set_default_forward),
                Row(textbox_reverse_k, textbox_reverse_c, textbox_reverse_m, textbox_reverse_y, radio_adjustment_reverse_600, radio_adjustment_reverse_1200, btn_maintenance_set_default_reverse),
                Row(textbox_bi_offset, radio_adjustment_bi_offset_600, radio_adjustment_bi_offset_1200),
                Row(textbox_feeding_adjustment, radio_adjustment_feed_600, radio_adjustment_feed_1200, radio_adjustment_feed_1800, radio_adjustment_feed_2400),
                Clicked<Button>("btn_maintenance_offset_600_forward", btn_maintenance_offset_600_forward_Click),
                Clicked<Button>("btn_maintenance_offset_1200_forward", btn_maintenance_offset_1200_forward_Click),
                Clicked<Button>("btn_maintenance_offset_600_reverse", btn_maintenance_offset_600_reverse_Click),
                Clicked<Button>("btn_maintenance_offset_1200_reverse", btn_maintenance_offset_1200_reverse_Click),
                textbox_mechanic_offset_x1, textbox_mechanic_offset_y1, tb_spit_time, btn_maintenance_spit, cb_purge_time, btn_maintenance_cleaning,
                cb_auto_cleaning, tb_auto_cleaning_interval, cb_topsensor, cb_slow_mode, cb_home_spit, tb_pre_spit_time,
                textbox_maintenance_filepath, btn_maintenance_load, btn_maintenance_save,
                Clicked<Button>("btn_maintenance_carriage_home", Btn_maintenance_carriage_home_Click),
                Clicked<Button>("btn_maintenance_purge_position", Btn_maintenance_purge_position_Click),
                Clicked<Button>("btn_maintenance_purge", Btn_maintenance_purge_Click),
                Clicked<Button>("btn_maintenance_wiper_home", Btn_maintenance_wiper_home_Click),
                Clicked<Button>("btn_maintenance_wiper_end", Btn_maintenance_wiper_end_Click),
                Clicked<Button>("btn_maintenance_wiper_homing", Btn_maintenance_wiper_homing_Click))));

            main_tabcontrol.Items.Add(Tab(tabitem_setup, Add(new Grid(), Column(
                tb_head_voltage_k, tb_head_voltage_c, tb_head_voltage_m, tb_head_voltage_y,
                btn_setup_burnin_test, btn_setup_counter_test, btn_setup_alignment_test,
                textbox_adjustment_x, textbox_adjustment_y, textbox_adjustment_b, textbox_adjustment_wiper,
                radio_measure_mm, radio_measure_inch, checkbox_enable_data, checkbox_enable_motion, checkbox_head_test, checkbox_amp_test,
                btn_maintenance_usb_on, btn_maintenance_usb_off,
                Clicked<Button>("btn_usb_reset", btn_usb_reset_Click), Clicked<Button>("btn_usb_reset2", btn_usb_reset2_Click),
                checkbox_enable_all, checkbox_enable_k, checkbox_enable_c, checkbox_enable_m, checkbox_enable_y,
                tb_setup_waveform_k, tb_setup_waveform_c, tb_setup_waveform_m, tb_setup_waveform_y,
                btn_setup_waveform_open, btn_setup_waveform_edit, btn_setup_waveform_apply,
                Add(grid_direct, Add(new StackPanel(), tb_direct, btn_direct)),
                btn_setup_load, btn_setup_save, btn_setup_apply),
                Overlay(grid_setup_pw, pwbox_setup_pw, btn_setup_pw_ok))));

            main_tabcontrol.Items.Add(Tab(tabitem_advanced, Add(new Grid(),
                Column(btn_advanced_counter1_reset, btn_advanced_counter2_reset, btn_advanced_export, listview_error_log),
                Overlay(grid_advanced_pw, pwbox_advanced_pw, btn_advanced_pw_ok))));

            main_tabcontrol.Items.Add(Tab(tabitem_joblog, Column(btn_job_log_delete, btn_job_log_save, textbox_jobLog)));
            main_tabcontrol.Items.Add(Tab(tabitem_systemlog, Column(btn_system_log_delete, btn_system_log_save,
                Clicked<Button>("btn_system_log_error_code", Btn_system_log_error_code_Click), textbox_systemLog)));

            // The motion tab's own tabs: one per axis and one for the print test.
            tabcontrol_motion.Items.Add(new TabItem { Header = "X", Content = Column(
                btn_x_servo_connect, image_x_servo_connect, btn_motion_axisx_home, Clicked<Button>("btn_motion_axisx_end", Btn_motion_axisx_end_Click),
                btn_motion_axisx_arrowLeft, btn_motion_axisx_arrowRight, btn_motion_axisx_repeat, image_motion_axisx_repeat,
                textbox_axisxVelocity, textbox_axisxAccDec, textbox_axisxStart, textbox_axisxEnd) });
            tabcontrol_motion.Items.Add(new TabItem { Header = "Y", Content = Column(
                btn_y_servo_connect, image_y_servo_connect, btn_motion_axisy_home, Clicked<Button>("btn_motion_axisy_end", Btn_motion_axisy_end_Click),
                btn_motion_y_up, image_motion_y_up, btn_motion_y_down, image_motion_y_down,
                btn_motion_y_up_tic, image_motion_y_up_tic, btn_motion_y_down_tic, image_motion_y_down_tic,
                textbox_axisyVelocity, textbox_axisyAccDec, textbox_axisyStart, textbox_axisyEnd,
                btn_motion_axisy_arrowUp, btn_motion_axisy_repeat, image_motion_axisy_repeat, btn_motion_axisy_arrowDown) });
            tabcontrol_motion.Items.Add(new TabItem { Header = "B", Content = Column(
                btn_b_servo_connect, image_b_servo_connect, btn_motion_axisb_home, Clicked<Button>("btn_motion_axisb_end", Btn_motion_axisb_end_Click),
                btn_motion_b_up, image_motion_b_up, btn_motion_b_down, image_motion_b_down,
                btn_motion_b_up_tic, image_motion_b_up_tic, btn_motion_b_down_tic, image_motion_b_down_tic,
                textbox_axisbVelocity, textbox_axisbAccDec, textbox_axisbStart, textbox_axisbEnd,
                btn_motion_axisb_arrowUp, btn_motion_axisb_repeat, image_motion_axisb_repeat, btn_motion_axisb_arrowDown) });
            tabcontrol_motion.Items.Add(new TabItem { Header = "Print test", Content = Column(
                textbox_motion_printtest_left_margin, textbox_motion_printtest_top_margin, textbox_motion_printtest_x, textbox_motion_printtest_y,
                textbox_motion_printtest_pass, label_printtest_resolution,
                btn_printtest_start, btn_printtest_stop, btn_printtest_pos, btn_printtest_spit, btn_printtest_suction) });
            main_tabcontrol.Items.Add(Tab(tabitem_motion, Column(Add(Encoder, Add(new StackPanel(), labelEncoderX, labelEncoderY1, labelEncoderY2)), tabcontrol_motion)));

            // The message popup comes after the others so that it shows over them.
            Content = Add(new Grid(),
                Add(new DockPanel(),
                    Docked(titlebar, Dock.Top),
                    Docked(Row(label_status, ellipse_wasabi_tx, ellipse_wasabi_rx, ellipse_wasabi_connect, label_date), Dock.Bottom),
                    Docked(files, Dock.Left),
                    main_tabcontrol),
                Overlay(waveform_popup, label_waveform_popup_title, cb_waveform_k, cb_waveform_m, cb_waveform_c, cb_waveform_y, btn_waveform_popup_ok, btn_waveform_popup_cancel),
                Overlay(progress_popup, label_progress_title, progressbar_bg, progressbar, label_progress),
                Overlay(init_popup, label_init_title, btn_init_close, ellipse_wasabi_connection, ellipse_usb_connection, ellipse_servo, ellipse_home_check,
                    ellipse_alarm, ellipse_limit, label_init_text, btn_init_ok),
                Overlay(serial_popup, label_serial_title, tb_serial, label_serial_alert, btn_serial_ok, btn_serial_cancel),
                Overlay(select_popup, label_select_popup_title, textblock_select_popup, btn_select_popup_1, btn_select_popup_2),
                Overlay(message_popup, label_message_popup_title, textblock_message_popup, btn_message_popup_ok),
                LoadingSpinner);
        }

        static T Named<T>(string name) where T : FrameworkElement, new()
        {
            // The object initializer sets Name at creation, so every control made through these
            // helpers carries its name before any handler or panel sees it.
            return new T { Name = name };
        }

        static T Clicked<T>(string name, RoutedEventHandler handler) where T : ButtonBase, new()
        {
            var button = Named<T>(name);
            // Button, CheckBox and RadioButton all derive from ButtonBase, so this one helper
            // wires the Click of each.
            button.Click += handler;
            return button;
        }

        static Button Pressed(string name, MouseButtonEventHandler down, MouseButtonEventHandler up)
        {
            var button = Named<Button>(name);
            // Preview (tunneling) events reach these handlers before Button consumes the left
            // mouse press for its own Click, which would stop the bubbling MouseDown.
            button.PreviewMouseDown += down;
            button.PreviewMouseUp += up;
            return button;
        }

        TextBox NumberBox(string name)
        {
            var box = Named<TextBox>(name);
            // PreviewTextInput fires before the typed text enters the box.
            box.PreviewTextInput += tb_number_PreviewTextInput;
            return box;
        }

        void WirePreviewImage(Image image)
        {
            // Both preview images share these four handlers.
            image.MouseEnter += imgPrintingPreview_MouseEnter;
            image.MouseLeave += imgPrintingPreview_MouseLeave;
            image.MouseLeftButtonDown += imgPrintingPreview_MouseLeftButtonDown;
            image.MouseLeftButtonUp += imgPrintingPreview_MouseLeftButtonUp;
        }

        /// <summary>
        /// Adds the children to the panel in order and returns the panel. A button, check box or
        /// radio button with no content shows its name, which is also the name it is wired under
        /// above; a lamp (ellipse) gets a size, as nothing else gives it one.
        /// </summary>
        static T Add<T>(T panel, params UIElement[] children) where T : Panel
        {
            foreach (var child in children)
            {
                var button = child as ButtonBase;
                if (button != null && button.Content == null)
                {
                    // For example, a button named "btn_open" with no content shows "btn_open".
                    button.Content = button.Name;
                }
                var lamp = child as Ellipse;
                if (lamp != null)
                {
                    lamp.Width = 16;
                    lamp.Height = 16;
                }
                // Children are added in argument order; in a Grid, a later child draws over an
                // earlier one.
                panel.Children.Add(child);
            }
            return panel;
        }

        static WrapPanel Row(params UIElement[] children)
        {
            return Add(new WrapPanel(), children);
        }

        /// <summary>
        /// Fills a column top down and goes on in the next one when the space runs out.
        /// </summary>
        static WrapPanel Column(params UIElement[] children)
        {
            return Add(new WrapPanel { Orientation = Orientation.Vertical }, children);
        }

        static UIElement Docked(UIElement element, Dock dock)
        {
            // The attached Dock value only takes effect once the element is a DockPanel child, and
            // that panel's last child fills the remaining space.
            DockPanel.SetDock(element, dock);
            return element;
        }

        static TabItem Tab(TabItem tab, UIElement content)
        {
            // The header is the control's name, e.g. "tabitem_print".
            tab.Header = tab.Name;
            tab.Content = content;
            return tab;
        }

        /// <summary>
        /// Hides the popup grid until the code shows it, and gives it the window's background so
        /// that it covers what lies under it.
        /// </summary>
        static Grid Overlay(Grid popup, params UIElement[] children)
        {
            popup.Visibility = Visibility.Hidden;
            popup.Background = SystemColors.WindowBrush;
            // The popup grid gets a single StackPanel child holding all of its controls.
            return Add(popup, Add(new StackPanel(), children));
        }

        /// <summary>
        /// One plain text column per ImageData or ErrorLogData property, headed by its name.
        /// </summary>
        static GridView Columns(params string[] properties)
        {
            var view = new GridView();
            foreach (var property in properties)
            {
                // Each binding is resolved by property name against every row's item at run time,
                // so a misspelled name leaves the cell empty instead of failing.
                view.Columns.Add(new GridViewColumn { Header = property, DisplayMemberBinding = new Binding(property) });
            }
            return view;
        }
    }
}

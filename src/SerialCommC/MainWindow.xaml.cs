/*
 * Runs a serial terminal window: it fills the port list, restores saved settings and user-defined
 * command buttons, opens a SerialPort with the chosen port, baud rate and parity, shows incoming
 * text, and writes typed or stored text with an optional line ending. Received data arrives on the
 * port's event thread and is handed to the UI through the Dispatcher, optionally split into lines
 * that each start with a timestamp. The reconnect timer is started by a successful Connect and
 * reopens the port once a port selection change has set reqConnect. Settings and the command list
 * are written back to user settings when the port is closed or the window closes.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SerialCommC
{
    public partial class MainWindow : Window
    {
        private SerialPort serialPort = new SerialPort();
        /// <summary>
        /// Stays false until the constructor has restored settings, so selection changes made
        /// during startup do not request a reconnect.
        /// </summary>
        private bool isLoad = false;
        /// <summary>
        /// Mirrors chkTime and is read on the serial event thread to choose timestamped output.
        /// </summary>
        private bool showTime = false;
        /// <summary>
        /// In timestamp mode, holds the last received chunk when it did not end in CR LF; empty
        /// means the next chunk starts a new timestamped line.
        /// </summary>
        private string serData = "";
        /// <summary>
        /// Set when the user picks another port after load; TimerCon_Tick consumes it and calls
        /// Connect once.
        /// </summary>
        private bool reqConnect = true;
        private DispatcherTimer timerCon = new DispatcherTimer();
        private DispatcherTimer timer = new DispatcherTimer();

        public MainWindow()
        {
            InitializeComponent();
            serialPort.DataReceived += SerialPort_DataReceived;
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timerCon.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += Timer_Tick;
            timerCon.Tick += TimerCon_Tick;
            // Fills cboPort first, so the saved port can be checked against the ports actually
            // present.
            btnLoad_Click(null, null);
            // Any failure while restoring settings is swallowed, so whatever was set up to that
            // point stays and the window still finishes loading.
            try
            {
                string savedPort = Properties.Settings.Default.Port;
                if (cboPort.Items.Contains(savedPort))
                    cboPort.Text = savedPort;
                cboBaud.Text = Properties.Settings.Default.Baud;
                cboParity.Text = Properties.Settings.Default.Parity;
                chkScroll.IsChecked = Properties.Settings.Default.AutoScroll;
                chkTime.IsChecked = Properties.Settings.Default.ShowTime;
                cboEnd.Text = Properties.Settings.Default.SendChar;

                string savedCommands = Properties.Settings.Default.Commands;
                // Commands are stored as repeated
                // <cmd><text>caption</text><tag>payload</tag></cmd>. Splitting on the closing
                // marker leaves a trailing empty piece, which has no <tag> and is skipped by the
                // length check. For example, "<cmd><text>Reset</text><tag>RST</tag></cmd>" yields
                // the caption "Reset" and the payload "RST".
                string[] commands = savedCommands.Split(new string[] { "</cmd>" }, StringSplitOptions.None);
                foreach (string command in commands)
                {
                    string body = command.Replace("<cmd>", "");
                    string[] parts = body.Split(new string[] { "<tag>" }, StringSplitOptions.None);
                    if (parts.Length > 1)
                    {
                        string caption = parts[0];
                        string sendText = parts[1];
                        caption = caption.Replace("<text>", "");
                        caption = caption.Replace("</text>", "");
                        sendText = sendText.Replace("<tag>", "");
                        sendText = sendText.Replace("</tag>", "");
                        Button cmdButton = new Button
                        {
                            Content = caption,
                            Tag = sendText,
                            Margin = new Thickness(5, 1, 5, 1)
                        };
                        // Restored buttons share Btn_Click, which either sends the Tag or selects
                        // the button for editing.
                        cmdButton.Click += Btn_Click;
                        lstCmds.Children.Add(cmdButton);
                    }
                }
            }
            catch (Exception)
            {
            }
            isLoad = true;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Appends serData to the display on each 100 ms tick and then empties it.
            if (serData != "")
            {
                txtData.Text += serData;
                serData = "";
            }
        }

        private void TimerCon_Tick(object sender, EventArgs e)
        {
            if (reqConnect)
            {
                // Cleared before Connect, so a failed attempt is not retried on every tick.
                reqConnect = false;
                Connect();
            }
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // ReadExisting returns whatever has arrived so far, which may be part of a line or
            // several lines.
            string received = serialPort.ReadExisting();
            string output = "";
            if (showTime)
            {
                // Marks CR as [r] and LF as [n] so that a CR LF pair can be recognised as one
                // break; the other line-break characters become [n].
                received = received.Replace("\r", "[r]").Replace("\n", "[n]");
                received = received.Replace("\n", "[n]");
                received = received.Replace("\u000B", "[n]");
                received = received.Replace("\u000C", "[n]");
                received = received.Replace("\r", "[n]");
                received = received.Replace("\u0085", "[n]");
                received = received.Replace("\u2028", "[n]");
                received = received.Replace("\u2029", "[n]");
                // A new line header is written only when the previous chunk ended a line, that is,
                // when serData is empty.
                if (serData == "")
                {
                    output = "\r\n" + DateTime.Now.ToString("HH:mm:ss.fff") + " -> ";
                }
                serData = received;
                // A chunk ending in CR LF clears serData, so the next chunk gets its own
                // timestamp, and the trailing [r][n] is cut so that no empty timestamped line is
                // added. For example, "OK\r\n" gives "\r\nHH:mm:ss.fff -> OK". A following "AB"
                // starts a fresh timestamped line, and because "AB" does not end in CR LF, the
                // chunk after it continues that same line.
                if (serData.EndsWith("[r][n]"))
                {
                    serData = "";
                    received = received.Substring(0, received.Length - 6);
                }
                // Each remaining break inside the chunk becomes a new line stamped with the
                // current time, and a lone CR or LF also counts as a break.
                output += received.Replace("[r][n]", "\r\n" + DateTime.Now.ToString("HH:mm:ss.fff") + " -> ");
                output = output.Replace("[r]", "\r\n" + DateTime.Now.ToString("HH:mm:ss.fff") + " -> ");
                output = output.Replace("[n]", "\r\n" + DateTime.Now.ToString("HH:mm:ss.fff") + " -> ");
            }
            else
            {
                output = received;
            }
            // The text box belongs to the UI thread, so the append is queued through the
            // Dispatcher instead of being done on this thread.
            Dispatcher.BeginInvoke((Action)(() => { txtData.Text += output; }));
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            string[] ports = SerialPort.GetPortNames();
            // The list is rebuilt only when at least one port exists, and the previous choice is
            // kept if it is still listed.
            if (ports.Length != 0)
            {
                string current = cboPort.Text;
                cboPort.Items.Clear();
                foreach (string port in ports)
                {
                    cboPort.Items.Add(port);
                }
                if (ports.Contains(current))
                    cboPort.Text = current;
            }
        }

        private void Connect()
        {
            // Does nothing until port, baud and parity all have a selection.
            if (cboPort.SelectedIndex < 0 || cboBaud.SelectedIndex < 0 || cboParity.SelectedIndex < 0)
                return;
            try
            {
                // The port is closed first because a SerialPort's name cannot be changed while it
                // is open, and reconnect calls can reach this point with the port still open.
                if (serialPort.IsOpen)
                    serialPort.Close();
                serialPort.PortName = cboPort.Text;
                // Baud items carry a unit suffix, so "9600 baud" parses to 9600; text that is not
                // a number throws and is reported below.
                serialPort.BaudRate = int.Parse(cboBaud.Text.Replace(" baud", ""));
                // Parity is matched by substring, so "Parity Even" selects Even; text that matches
                // none of them leaves the port's previous parity.
                if (cboParity.Text.Contains("None"))
                    serialPort.Parity = Parity.None;
                else if (cboParity.Text.Contains("Even"))
                    serialPort.Parity = Parity.Even;
                else if (cboParity.Text.Contains("Odd"))
                    serialPort.Parity = Parity.Odd;
                else if (cboParity.Text.Contains("Mark"))
                    serialPort.Parity = Parity.Mark;
                else if (cboParity.Text.Contains("Space"))
                    serialPort.Parity = Parity.Space;
                serialPort.Open();
                // From now on TimerCon_Tick runs every two seconds and reconnects whenever
                // reqConnect has been set.
                timerCon.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Connect! " + ex.Message);
            }
        }

        private void cboPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            // Ignores changes that leave no selection, such as the Items.Clear call in
            // btnLoad_Click.
            if (combo.SelectedIndex < 0)
                return;
            if (isLoad)
                reqConnect = true;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            string text = txtSend.Text;
            // The ending chosen in cboEnd is appended; "Both NL CR" appends LF and then CR.
            if (cboEnd.Text == "Newline")
                text += "\n";
            if (cboEnd.Text == "Carriage return")
                text += "\r";
            if (cboEnd.Text == "Both NL CR")
                text += "\n\r";
            // When the port is closed, the text is dropped without a message.
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.Write(text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error Write! " + ex.Message);
                }
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtData.Text = "";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the window follows the same path as the Close button, so settings are saved
            // and the port is released.
            btnClose_Click(null, null);
        }

        private void chkTime_Checked(object sender, RoutedEventArgs e)
        {
            showTime = true;
        }

        private void chkTime_Unchecked(object sender, RoutedEventArgs e)
        {
            showTime = false;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Connect();
            if (serialPort.IsOpen)
            {
                // Clears any reconnect request left by an earlier port selection.
                reqConnect = false;
                btnOpen.Visibility = Visibility.Collapsed;
                btnClose.Visibility = Visibility.Visible;
                pnlMain.IsEnabled = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Settings are saved before the port is touched, so they persist even if closing
            // fails.
            SaveSettings();
            timer.Stop();
            timerCon.Stop();
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.Close();
                }
                catch (Exception)
                {
                }
            }
            btnOpen.Visibility = Visibility.Visible;
            btnClose.Visibility = Visibility.Collapsed;
            pnlMain.IsEnabled = false;
        }

        private void txtData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked here.
            if (chkScroll.IsChecked == true)
            {
                txtData.ScrollToEnd();
            }
        }

        private void SaveSettings()
        {
            Properties.Settings.Default.Port = cboPort.Text;
            Properties.Settings.Default.Baud = cboBaud.Text;
            Properties.Settings.Default.Parity = cboParity.Text;
            Properties.Settings.Default.AutoScroll = chkScroll.IsChecked.Value;
            Properties.Settings.Default.ShowTime = chkTime.IsChecked.Value;
            Properties.Settings.Default.SendChar = cboEnd.Text;
            string commands = "";
            // Rebuilds the format that the constructor parses; every child of lstCmds is cast to
            // Button.
            foreach (Button cmdButton in lstCmds.Children)
            {
                string entry = "<text>" + cmdButton.Content.ToString() + "</text>";
                entry += "<tag>" + cmdButton.Tag.ToString() + "</tag>";
                commands += "<cmd>" + entry + "</cmd>";
            }
            Properties.Settings.Default.Commands = commands;
            Properties.Settings.Default.Save();
        }

        private void btnShowCmd_Click(object sender, RoutedEventArgs e)
        {
            if (pnlCmds.Visibility == Visibility.Collapsed)
                pnlCmds.Visibility = Visibility.Visible;
            else
                pnlCmds.Visibility = Visibility.Collapsed;
        }

        private void btnCmdAdd_Click(object sender, RoutedEventArgs e)
        {
            // The group header doubles as the editor's mode: "Add", "Edit" or "Delete", which
            // becomes "Edit n" or "Delete n" once Btn_Click has picked the button at index n.
            grpCmdAdd.Header = "Add";
            txtCmdSend.Text = "";
            txtCmdBtn.Text = "";
            grpCmdAdd.Visibility = Visibility.Visible;
        }

        private void btnCmdEdit_Click(object sender, RoutedEventArgs e)
        {
            btnCmdAdd_Click(null, null);
            grpCmdAdd.Header = "Edit";
        }

        private void btnCmdDel_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the Add reset so the fields start empty; OK has no effect until a command
            // button is picked, which fills the fields.
            btnCmdEdit_Click(null, null);
            grpCmdAdd.Header = "Delete";
        }

        private void btnOkCmd_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must be filled; otherwise the editor stays open.
            if (txtCmdSend.Text != "" && txtCmdBtn.Text != "")
            {
                string header = grpCmdAdd.Header.ToString();
                if (header == "Add")
                {
                    Button cmdButton = new Button
                    {
                        Content = txtCmdBtn.Text,
                        Tag = txtCmdSend.Text,
                        Margin = new Thickness(5, 1, 5, 1)
                    };
                    cmdButton.Click += Btn_Click;
                    lstCmds.Children.Add(cmdButton);
                }
                else if (header.Contains("Edit"))
                {
                    // The index comes from the header set by Btn_Click, so "Edit 2" edits
                    // lstCmds.Children[2]; a bare "Edit" has no index and only closes the editor.
                    string[] parts = header.Split(' ');
                    if (parts.Length > 1)
                    {
                        int index = int.Parse(parts[1]);
                        Button cmdButton = lstCmds.Children[index] as Button;
                        cmdButton.Tag = txtCmdSend.Text;
                        cmdButton.Content = txtCmdBtn.Text;
                    }
                }
                else if (header.Contains("Delete"))
                {
                    string[] parts = header.Split(' ');
                    if (parts.Length > 1)
                    {
                        int index = int.Parse(parts[1]);
                        lstCmds.Children.RemoveAt(index);
                    }
                }
                grpCmdAdd.Visibility = Visibility.Collapsed;
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button cmdButton = sender as Button;
            string header = grpCmdAdd.Header.ToString();
            // While the editor is open in Edit or Delete mode, a click selects this button instead
            // of sending its command.
            if (grpCmdAdd.Visibility == Visibility.Visible && (header.Contains("Edit") || header.Contains("Delete")))
            {
                txtCmdSend.Text = cmdButton.Tag.ToString();
                txtCmdBtn.Text = cmdButton.Content.ToString();
                if (header.Contains("Edit"))
                    grpCmdAdd.Header = "Edit " + lstCmds.Children.IndexOf(cmdButton).ToString();
                else
                    grpCmdAdd.Header = "Delete " + lstCmds.Children.IndexOf(cmdButton).ToString();
            }
            else
            {
                // Sending goes through btnSend_Click, so the current line ending is appended and
                // the command text replaces whatever was typed in txtSend.
                txtSend.Text = cmdButton.Tag.ToString();
                btnSend_Click(null, null);
            }
        }

        private void btnCancelCmd_Click(object sender, RoutedEventArgs e)
        {
            grpCmdAdd.Visibility = Visibility.Collapsed;
        }
    }
}

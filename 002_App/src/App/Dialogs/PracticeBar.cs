/*
 * Runs a playback bar for a replay: a play/pause picture, four speed radio buttons, a 0–50 track
 * bar for seeking, and a small clock whose hand ticks once per scaled second. User actions go out
 * through the PlayStateChanged, SpeedChanged, ValueIncreased and ValueDecreased events. The player
 * drives the bar back through UpdateTicks, SetStatusText and SetPosition, and the first two
 * marshal onto the UI thread with Invoke. InitializeState must run before any clock timer starts,
 * because it creates the Graphics and the 60 hand end points that the timer callback draws with.
 * Halt and Dispose only set a flag that the callback checks before drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace App.Dialogs
{
	/// <summary>
	/// 再生バー用ユーザーコントロール
	/// </summary>
	public class  PracticeBar : System.Windows.Forms.UserControl
	{
		public delegate void PlayStateChangedHandler(object sender,FlagEventArgs e);
		public event PlayStateChangedHandler PlayStateChanged;
		public delegate void SpeedChangedHandler(object sender,ValueEventArgs e);
		public event SpeedChangedHandler SpeedChanged;
		/// <summary>
		/// ValueIncreased and ValueDecreased report a seek the user committed forward or backward
		/// on the track bar.
		/// </summary>
		public delegate void ValueIncreasedHandler(object sender,RateEventArgs e);
		public event ValueIncreasedHandler ValueIncreased;
		public delegate void ValueDecreasedHandler(object sender,RateEventArgs e);
		public event ValueDecreasedHandler ValueDecreased;
		//再生速度倍率
		private int speedFactor = 1;
		/// <summary>
		/// Playback speed multiplier taken from the checked radio button's Tag (0.5, 1, 2 or 4); it
		/// divides the clock timer's due time and period.
		/// </summary>
		private double speedFactor2 = 1;
		private string lblTimeMessage = "";
		//時計描画リソース
		private delegate void UpdateTicksHandler(long stick,long etick);
		private delegate void SetStatusTextHandler(string text);
		/// <summary>
		/// These are static, so each new instance replaces them with delegates bound to itself, and
		/// UpdateTicks and SetStatusText invoke whichever were set last.
		/// </summary>
		private static UpdateTicksHandler set1;
		private static SetStatusTextHandler set2;
		/// <summary>
		/// True only while SetPosition moves the track bar, so OnTrackBar1ValueChanged updates
		/// nowTrack without raising a seek event.
		/// </summary>
		private bool enableSetTrackBar;
		private bool drag;
		/// <summary>
		/// Last committed track bar value; each move is compared with it to choose the event, and
		/// losing focus restores it.
		/// </summary>
		private int nowTrack;
		private long sTick;
		private long eTick;
		private System.Drawing.Graphics gra;
		private int nowSec;
		private Pen penSec = new Pen(Color.FromArgb(20,200,10),2);
		private Pen penMin = new Pen(Color.Yellow,2);
		private Color bkColor = Color.FromArgb(24,24,24);
		private Point p= new Point(14,14);
		private Point[] ps = new Point[60];
		private System.Threading.TimerCallback 秒ハンドル;
		private System.Threading.Timer 秒通知;
		private bool bDispose;
		private System.ComponentModel.IContainer components;
		#region  部品定義
		private System.Windows.Forms.PictureBox picPraying;
		private System.Windows.Forms.RadioButton radioButton1_2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.Windows.Forms.GroupBox groupBoxSpeed;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.TrackBar trackBar1;
		private System.Windows.Forms.Label lblTimeChange;
		private System.Windows.Forms.PictureBox picClock;
		#endregion
		public PracticeBar()
		{
			InitializeComponent();
			lblTimeMessage = lblTimeChange.Text;
			//trackBarの初期化
			InitializeState();
			trackBar1.LostFocus += new EventHandler(OnTracBar1LostFocus);
			trackBar1.MouseUp += new MouseEventHandler(OnTrackBar1MouseUp);
			trackBar1.ValueChanged += new EventHandler(OnTrackBar1ValueChanged);
			set1 = new UpdateTicksHandler(ApplyTicks);
			set2 = new SetStatusTextHandler(ApplyStatusText);
			this.MouseMove += new MouseEventHandler(OnMouseMove);
		}
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if(e.X >= Left && e.X <= Left + Width && e.X >= Top && e.X <= Top + Height)
			{
				Focus();
				groupBoxSpeed.Focus();
			}
		}
		public void SetStatusText(string text)
		{
			// Invoke blocks the calling thread until ApplyStatusText has run on the UI thread.
			Invoke(set2, new object[] { text });
		}
		private void ApplyStatusText(string text)
		{
			lblTimeChange.Text = text;
		}
		public void UpdateTicks(long stick, long etick)
		{
			Invoke(set1, new object[] { stick,etick });
		}
		private void ApplyTicks(long stick,long etick)
		{
			sTick = stick;
			eTick = etick;
			picPraying.Enabled = true;
			groupBoxSpeed.Enabled = true;
			trackBar1.Enabled = true;
			lblTimeChange.Text = "";
			DateTime d = new DateTime(stick);
			// The hand starts at the next whole second: 12:00:37.250 gives nowSec 38 and a first
			// tick 750 ms away at x1, or 375 ms away with a 500 ms period at x2.
			nowSec = d.Second + 1;
			if(nowSec > 59){nowSec = 0;}
			int ms = (int)((1000 - d.Millisecond) / speedFactor2);
			// A new practice's ticks replace the clock of the one before, as StartClock does.
			if(秒通知 != null)
			{
				秒通知.Dispose();
			}
			秒通知 = new System.Threading.Timer(秒ハンドル, null, ms, (int)(1000 / speedFactor2));
		}
		public void StartClock(DateTime v)
		{
			nowSec = v.Second + 1;
			if(nowSec > 59){nowSec = 0;}
			if(秒通知 != null)
			{
				秒通知.Dispose();
			}
			int ms = (int)((1000 - v.Millisecond) / speedFactor2);
			秒通知 = new System.Threading.Timer(秒ハンドル, null, ms, (int)(1000 / speedFactor2));
		}
		public void StopClock()
		{
			// Pausing before the replay's clock has started finds no timer yet (as StartClock does).
			if(秒通知 != null)
			{
				秒通知.Dispose();
			}
		}
		public void SetPlayEnabled(bool d)
		{
			picPraying.Enabled = d;
			SetControlsEnabled(d);
		}
		public void SetControlsEnabled(bool d)
		{
			trackBar1.Enabled = d;
			groupBoxSpeed.Enabled = d;
		}
		public void SetPosition(double d)
		{
			if(d > 1){d = 1;}
			// Maximum is 50, so d = 0.5 gives 25; the thumb only moves forward here, and a
			// position behind it is ignored.
			int v = (int)(d * trackBar1.Maximum);
			if(v > trackBar1.Value)
			{
				// The flag brackets the assignment so the ValueChanged it triggers is not reported
				// as a user seek.
				enableSetTrackBar = true;
				trackBar1.Value = v;
				enableSetTrackBar = false;
			}
		}
		public int TrackMaximum
		{
			get
			{
				return trackBar1.Maximum;
			}
		}
		#region - トラックバー関連 -
		//変更終了時
		private void OnTrackBar1MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			drag = false;
			// Re-running the handler with drag cleared commits the released value as a seek.
			OnTrackBar1ValueChanged(sender,new EventArgs());
		}
		//トラックバーからフォーカスが離れた
		private void OnTracBar1LostFocus(object sender, System.EventArgs e)
		{
			// Reverts an uncommitted preview; val then equals nowTrack, so no seek event is
			// raised.
			trackBar1.Value = nowTrack;
			enableSetTrackBar = false;
		}
		//トラックバーの値が変更された
		private void OnTrackBar1ValueChanged(object sender, System.EventArgs e)
		{
			int val = trackBar1.Value;
			// While the thumb is dragged, only the preview time is shown; the seek is reported
			// once on mouse-up, which clears drag and re-runs this handler.
			// Mono's TrackBar moves the thumb in its own MouseDown handler, before drag is raised,
			// and then from a timer thread while the click is held: such a move is a preview too,
			// and the seek waits for the release (a seek disables the bar, which then misses it).
			if(!drag && Control.MouseButtons == MouseButtons.None && !InvokeRequired)
			{
				if(val < nowTrack)
				{
					nowTrack = val;
					if(!enableSetTrackBar)
					{
						// The event carries the position as a fraction of Maximum, so 10 of 50
						// gives 0.2.
						RateEventArgs e2 = new RateEventArgs((double)val / (double)trackBar1.Maximum);
						if(ValueDecreased != null)
						{
							ValueDecreased(this, e2);
						}
					}
				}
				else if(val > nowTrack)
				{
					nowTrack = val;
					if(!enableSetTrackBar)
					{
						RateEventArgs e3 = new RateEventArgs((double)val / (double)trackBar1.Maximum);
						if(ValueIncreased != null)
						{
							ValueIncreased(this,e3);
						}
					}
				}
				this.lblTimeChange.Text = "";
			}
			else
			{
				double d = (double)trackBar1.Value / (double)trackBar1.Maximum;
				// Preview branch: the thumb's fraction is turned into a replay time shown after
				// ">>", and no event is raised.
				DateTime now = App.Import.BoardPlayer.GetTimeAt(d);
				this.lblTimeChange.Text = ">>" + now.ToString();
			}
		}
		#endregion
		#region - その他の定義 -
		public void InitializeState()
		{
			speedFactor = 1;
			picPraying.Image = imageList1.Images[speedFactor];
			speedFactor2 = 1;
			// The guard is lowered so that checking x1 here does not raise SpeedChanged.
			enableSetButton = false;
			radioButton1.Checked = true;
			enableSetButton = true;
			nowTrack = 0;
			trackBar1.Value = 0;
			picPraying.Enabled = false;
			groupBoxSpeed.Enabled = false;
			trackBar1.Enabled = false;
			lblTimeChange.Text = lblTimeMessage;
			// The Graphics is created once here and then used from the timer thread by 秒イベント.
			gra = picClock.CreateGraphics();
			gra.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			gra.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			秒ハンドル = 秒イベント;
			// Precomputes the hand's end for each second on a radius-25 circle around (14,14),
			// turning clockwise from straight up: i = 0 gives (14,-11), and i = 15 gives (39,14).
			for(int i = 0;i < 60;i++)
			{
				//弧度法での１分の右回転ポイント
				double rad = 2 * System.Math.PI * i / 60;
				//X座標＝長さ﹡cosΘ　Y座標＝長さ﹡sinΘ
				ps[i] = new Point(
				(int)(25 * System.Math.Sin(rad) + 14),(int)(-25 * System.Math.Cos(rad) + 14));
			}
		}
		private void PictureBox1_Click(object sender, System.EventArgs e)
		{
			// Toggles between 0 and 1, the same values that index the play and stop images.
			if(speedFactor == 0)
			{
				speedFactor = 1;
			}
			else
			{
				speedFactor = 0;
			}
			picPraying.Image = imageList1.Images[speedFactor];
			// Raises PlayStateChanged(true) when the toggle lands on 1 and false when it lands on
			// 0; while the bar is hidden, only the image changes.
			if(Visible)
			{
				if(speedFactor == 1)
				{
					FlagEventArgs e1 = new FlagEventArgs(true);
					if(PlayStateChanged != null)
					{
						PlayStateChanged(this,e1);
					}
				}
				else
				{
					FlagEventArgs e2 = new FlagEventArgs(false);
					if(PlayStateChanged != null)
					{
						PlayStateChanged(this,e2);
					}
				}
			}
		}
		bool enableSetButton;
		private void OnRadioButtonCheckedChanged(object sender, System.EventArgs e)
		{
			if(enableSetButton && this.Visible)
			{
				RadioButton radio = sender as RadioButton;
				// CheckedChanged also fires for the button being unchecked; only the newly checked
				// one is acted on.
				if(radio != null && radio.Checked)
				{
					double d = System.Convert.ToDouble(radio.Tag);
					// The new speed reaches the clock only at its next StartClock or UpdateTicks,
					// which rebuild the timer.
					speedFactor2 = d;
					ValueEventArgs e2 = new ValueEventArgs(speedFactor2);
					if(SpeedChanged != null)
					{
						SpeedChanged(this,e2);
					}
				}
			}
		}
		private void trackBar1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			drag = true;
		}
		public void Halt()
		{
			// Stops the clock from drawing; the timer itself keeps firing.
			bDispose = true;
		}
		/// <summary>
		/// Runs on a thread-pool thread once per scaled second: it clears the clock, draws the hand
		/// to the current second (yellow on every fifth second, green otherwise), then advances
		/// nowSec, wrapping 59 to 0.
		/// </summary>
		private void 秒イベント(object state)
		{
			if(!bDispose)
			{
				gra.Clear(bkColor);
				if(nowSec % 5 == 0)
				{
					gra.DrawLine(penMin, p, ps[nowSec]);
				}
				else
				{
					gra.DrawLine(penSec, p, ps[nowSec]);
				}
				nowSec++;
				if(nowSec > 59){nowSec = 0;}
			}
		}
		protected override void Dispose( bool disposing )
		{
			// Set first so that timer callbacks arriving during or after disposal skip drawing.
			bDispose = true;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region - Windows フォーム デザイナによって生成されたコード -
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PracticeBar));
			this.picPraying = new System.Windows.Forms.PictureBox();
			this.radioButton1_2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.groupBoxSpeed = new System.Windows.Forms.GroupBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.lblTimeChange = new System.Windows.Forms.Label();
			this.picClock = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picPraying)).BeginInit();
			this.groupBoxSpeed.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picClock)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxPlay
			// 
			this.picPraying.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(40)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.picPraying.Location = new System.Drawing.Point(3, 3);
			this.picPraying.Name = "pictureBoxPlay";
			this.picPraying.Size = new System.Drawing.Size(32, 32);
			this.picPraying.TabIndex = 0;
			this.picPraying.TabStop = false;
			this.picPraying.Click += new System.EventHandler(this.PictureBox1_Click);
			// 
			// radioButton1_2
			// 
			this.radioButton1_2.AutoSize = true;
			this.radioButton1_2.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.radioButton1_2.Location = new System.Drawing.Point(4, 12);
			this.radioButton1_2.Margin = new System.Windows.Forms.Padding(1);
			this.radioButton1_2.Name = "radioButton1_2";
			this.radioButton1_2.Size = new System.Drawing.Size(43, 16);
			this.radioButton1_2.TabIndex = 1;
			this.radioButton1_2.TabStop = true;
			this.radioButton1_2.Tag = "0.5";
			this.radioButton1_2.Text = "x0.5";
			this.radioButton1_2.UseVisualStyleBackColor = true;
			this.radioButton1_2.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.radioButton1.Location = new System.Drawing.Point(49, 12);
			this.radioButton1.Margin = new System.Windows.Forms.Padding(1);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(35, 16);
			this.radioButton1.TabIndex = 2;
			this.radioButton1.TabStop = true;
			this.radioButton1.Tag = "1";
			this.radioButton1.Text = "x1";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.radioButton2.Location = new System.Drawing.Point(86, 12);
			this.radioButton2.Margin = new System.Windows.Forms.Padding(1);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(35, 16);
			this.radioButton2.TabIndex = 3;
			this.radioButton2.TabStop = true;
			this.radioButton2.Tag = "2";
			this.radioButton2.Text = "x2";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
			// 
			// radioButton4
			// 
			this.radioButton4.AutoSize = true;
			this.radioButton4.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.radioButton4.Location = new System.Drawing.Point(123, 12);
			this.radioButton4.Margin = new System.Windows.Forms.Padding(1);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new System.Drawing.Size(35, 16);
			this.radioButton4.TabIndex = 4;
			this.radioButton4.TabStop = true;
			this.radioButton4.Tag = "4";
			this.radioButton4.Text = "x4";
			this.radioButton4.UseVisualStyleBackColor = true;
			this.radioButton4.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
			// 
			// groupBoxSpeed
			// 
			this.groupBoxSpeed.Controls.Add(this.radioButton1_2);
			this.groupBoxSpeed.Controls.Add(this.radioButton4);
			this.groupBoxSpeed.Controls.Add(this.radioButton1);
			this.groupBoxSpeed.Controls.Add(this.radioButton2);
			this.groupBoxSpeed.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.groupBoxSpeed.Location = new System.Drawing.Point(39, 3);
			this.groupBoxSpeed.Margin = new System.Windows.Forms.Padding(1);
			this.groupBoxSpeed.Name = "groupBoxSpeed";
			this.groupBoxSpeed.Size = new System.Drawing.Size(161, 32);
			this.groupBoxSpeed.TabIndex = 2;
			this.groupBoxSpeed.TabStop = false;
			this.groupBoxSpeed.Text = "再生速度";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "buttonPray.bmp");
			this.imageList1.Images.SetKeyName(1, "buttonStop.bmp");
			// 
			// trackBar1
			// 
			this.trackBar1.Location = new System.Drawing.Point(204, 3);
			this.trackBar1.Maximum = 50;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(173, 45);
			this.trackBar1.TabIndex = 3;
			this.trackBar1.TabStop = false;
			this.trackBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseDown);
			// 
			// lblTimeChange
			// 
			this.lblTimeChange.AutoSize = true;
			this.lblTimeChange.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.lblTimeChange.Location = new System.Drawing.Point(416, 15);
			this.lblTimeChange.Name = "label1";
			this.lblTimeChange.Size = new System.Drawing.Size(91, 12);
			this.lblTimeChange.TabIndex = 4;
			this.lblTimeChange.Text = "まもなく開始します";
			// 
			// pictureBoxClock
			// 
			this.picClock.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(24)), ((System.Byte)(24)), ((System.Byte)(24)));
			this.picClock.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picClock.Location = new System.Drawing.Point(378, 3);
			this.picClock.Name = "pictureBox1";
			this.picClock.Size = new System.Drawing.Size(32, 32);
			this.picClock.TabIndex = 5;
			this.picClock.TabStop = false;
			// 
			// PracBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(24)), ((System.Byte)(24)), ((System.Byte)(24)));
			this.Controls.Add(this.picClock);
			this.Controls.Add(this.lblTimeChange);
			this.Controls.Add(this.trackBar1);
			this.Controls.Add(this.groupBoxSpeed);
			this.Controls.Add(this.picPraying);
			this.Name = "PracBar";
			this.Size = new System.Drawing.Size(519, 38);
			((System.ComponentModel.ISupportInitialize)(this.picPraying)).EndInit();
			this.groupBoxSpeed.ResumeLayout(false);
			this.groupBoxSpeed.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picClock)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}

/*
 * Rebuilds a grid of one-minute bars for an instrument from its day file and appends bars back to
 * that file. The grid spans up to ten business-day slots counted back from a target time. Build
 * and Update only choose the target time and call Load. Load sizes the grid from the trading
 * sessions and reads the file tail into per-day tables. It then fills every minute slot with
 * stored data, a flat carry-over bar or just a time, and attaches the 3, 5, 10, 30 minute and
 * default aggregate series. Save writes records in the same 44-byte layout Load reads, so Load
 * must run before Save, the bound properties or Dispose.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;


using App.Core;
using App.Charts;

namespace App.Data {
	internal class ScheduleBuilder:IndicatorBase {
		// 一日の分足の本数
		protected int minuteCount;
		// 3/5/10/30分足と既定の足 (半日足)
		protected AggregateSeries series3, series5, series10, series30, seriesDefault;

		public ScheduleBuilder() {
		}

		/// <summary>
		/// Uses the current clock as the target, so only records whose id is below the converted
		/// current time are loaded.
		/// </summary>
		public void Build(Instrument target) {
			instrument = target;
			Load(AppSettings.AppPaths.DayFilePath(target.Code), 0, DateTime.Now);
		}

		/// <summary>
		/// Same as Build, but the given date sets both the day slots and the upper limit on
		/// accepted record ids.
		/// </summary>
		public override void Update(Instrument target, DateTime date) {
			instrument = target;
			Load(AppSettings.AppPaths.DayFilePath(target.Code), 0, date);
		}

		/// <summary>
		/// Rebuilds the whole grid; isDisposed is held true from the start until levels has been
		/// reallocated.
		/// </summary>
		unsafe private void Load(string spath, int ntenday, DateTime ttenday) {
			int i, j, k;
			// Number of business-day slots; it bounds both the part of the file that is read and
			// the number of days in the grid.
			int istore = 10;
			isDisposed = true;
			window = Constants.OneMinuteTicks;
			minuteCount = 0;
			int ts;
			TradingSchedule curt = App.Charts.AppContext.BoardReader;
			upBuffer = new int[ curt.SessionCount];
			downBuffer = new int[ curt.SessionCount];
			// Sums each session's length in minutes, while upBuffer[ts] and downBuffer[ts] become
			// cumulative minute offsets from the day's first bar to that session's break start and
			// close. Example with one session 09:00-11:30 and break start 11:00: minuteCount 150,
			// upBuffer[0] 120, downBuffer[0] 150.
			for(ts = 0;ts<curt.SessionCount;ts ++) {
				minuteCount += 60* (curt.SessionCloses[ts].Hour -curt.SessionOpens[ts].Hour) + (curt.SessionCloses[ts].Minute -curt.SessionOpens[ts].Minute);
				if(ts == 0) {
					upBuffer[ts] = 60* (curt.BreakStarts[ts].Hour -curt.SessionOpens[ts].Hour) + (curt.BreakStarts[ts].Minute -curt.SessionOpens[ts].Minute);
					downBuffer[ts] = 60* (curt.SessionCloses[ts].Hour -curt.SessionOpens[ts].Hour) + (curt.SessionCloses[ts].Minute -curt.SessionOpens[ts].Minute);
				}
				else {
					upBuffer[ts] = downBuffer[ts-1] + 60* (curt.BreakStarts[ts].Hour -curt.SessionOpens[ts].Hour) + (curt.BreakStarts[ts].Minute -curt.SessionOpens[ts].Minute);
					downBuffer[ts] = downBuffer[ts-1] + 60* (curt.SessionCloses[ts].Hour -curt.SessionOpens[ts].Hour) + (curt.SessionCloses[ts].Minute -curt.SessionOpens[ts].Minute);
				}
			}
			
			lastIndex = minuteCount;
			// lh[d] holds payloads for records lying d+1 business days from the target, keyed by
			// time id, and dh[d] keeps the last id stored in that slot.
			Dictionary<int,byte[]>[] lh = new Dictionary<int,byte[]>[istore];
			int[] dh = new int[istore];
			for(i = 0;i <istore;i ++) {
				lh[i] = new Dictionary<int,byte[]>();
			}

			int ix = 0;
			if(File.Exists(spath) == true) {
				int ijb = (int)(new FileInfo(spath)).Length;
				if(ijb > 0) {
					using(FileStream fs = new FileStream(spath,FileMode.Open,FileAccess.Read,FileShare.Read)) {
						using(BinaryReader br = new BinaryReader(fs)) {
							// Each record is a 4-byte id plus 40 payload bytes, so only the last
							// istore * minuteCount records are scanned; with minuteCount 300 that
							// is 132000 bytes. The seek lands on a record boundary only while the
							// file length stays a multiple of 44.
							long lb = fs.Length-istore * minuteCount * 44;
							if(lb > 0) {
								fs.Seek(lb,SeekOrigin.Begin);
							}
							int iit = ClockHelper.ToInt(ttenday);
							while (fs.Position < fs.Length) {
								int id = br.ReadInt32();
								bool bjh = false;
								if(id > 0) {
									try {
										int ww = TradingCalendar.CountBusinessDays(ttenday, ClockHelper.FromInt(id));
										// A record is kept only when it lies 1 to istore business
										// days away, its id is below the target, and its slot has
										// no entry for that id yet, so of repeated ids appended by
										// Save the first one in the tail wins.
										if(ww > 0 && ww <istore + 1 && !(lh[ww-1].ContainsKey(id)) && iit > id) {
											lh[ww-1].Add(id, br.ReadBytes( 4 * 10));
											bjh = true;
											dh[ww-1] = id;
											ix ++;
										}
									}
									catch {
										if(!bjh) {
											fs.Seek(4 * 10, SeekOrigin.Current);
											bjh = true;
										}
									}
								}
								// Rejected records and ids of zero or less still have their 40
								// payload bytes skipped, keeping the stream on the next id.
								if(!bjh) {
									fs.Seek(4 * 10, SeekOrigin.Current);
								}
							}
						}
					}
				}
			}

			// step becomes one more than the highest non-empty slot; slot 0 is not tested, so if
			// no slot from 1 to 9 has data, step keeps its previous value.
			for(i=istore - 1;i>0;i--) {
				if(lh[i].Count !=0) {					
					step = i+1;
					break;
				}
			}

			{
				// The grid holds step days of minuteCount bars, oldest first, and nodeCount is
				// where the last day's block starts. Example: minuteCount 300 and step 3 give
				// nodeLimit 900 and nodeCount 600.
				int n = ( minuteCount*step);
				nodeCount = n -minuteCount;
				nodeLimit = n;
			}
			levels = new BarRecord[nodeLimit];

			isDisposed = false;

			{
				double kn = 0.00;
				double gn = 0.00;
				double on = 0.00;

				indexBuffer = new int[Refresher.Slots.Length];
				valueBuffer = new int[Refresher.Slots.Length];

				// BlockCopy counts bytes, so each seed byte count must fit in four bytes per slot
				// of the target array.
				Buffer.BlockCopy(Refresher.IndexSeed, 0, indexBuffer, 0, Refresher.IndexSeedBytes);
				Buffer.BlockCopy(Refresher.ValueSeed, 0, valueBuffer, 0, Refresher.ValueSeedBytes);

				k = 0;
				// Stays -1 until the first bar with stored data is met, then holds that bar's
				// index.
				offsetAdjustment = -1;
				DateTime ixn;
				// Walks from the oldest slot (j = step) to j = 1, which uses the target date, so
				// block step - j is filled in time order; k, kn and gn restart for every day.
				for(j=step ;j>0; j--) {
					k = 0;
					kn = 0.00;
					on = 0.00;
					gn = 0.00;

					if(j==1) {
						ixn = new DateTime(ttenday.Year, ttenday.Month, ttenday.Day, curt.SessionOpens[0].Hour, curt.SessionOpens[0].Minute, 0);
					}
					else {
						DateTime xx;
						// Older days take the date of a stored record, or else step back one
						// calendar day at a time until the business-day count reaches j.
						if(dh[j-1] != 0) {
							xx = ClockHelper.FromInt(dh[j-1]);
						}
						else {
							xx = ttenday;
							while(TradingCalendar.CountBusinessDays(ttenday, xx) < j) {
								xx = xx.AddDays(-1);
							}
						}
						ixn = new DateTime(xx.Year, xx.Month, xx.Day, curt.SessionOpens[0].Hour, curt.SessionOpens[0].Minute, 0);
					}
					for(i=0; i<minuteCount; i++) {
						levels[i+(step-j)*minuteCount] = new BarRecord(this, i+(step-j)*minuteCount);
						int it = ClockHelper.ToInt(ixn);
						if(ixn.Minute == 0) {						
							levels[i+(step-j)*minuteCount].IsHighlighted = true;
						}
						else if(ixn.Minute == 30) {
							levels[i+(step-j)*minuteCount].IsVisible = true;
						}

						if(lh[j-1].ContainsKey(it) == true) {							
							byte[] gh = lh[j-1][it];
							fixed (byte *pb = &gh[0]) {
								levels[i+(step-j)*minuteCount].SetBarData(it,*(float *)(pb),*((float *)(pb + 4*1)),*((float *)(pb + 4 * 2)),*((float *)(pb + 4 * 3)),*((int *)(pb + 4 * 4)), *((int *)(pb + 4 * 5)), *((int *)(pb + 4 * 6)), *((int *)(pb + 4 * 7)), *((int *)(pb + 4 * 8)));

								on = *((float *)(pb + 4 * 9));

								// A stored extra value above zero is used as is; otherwise kn is
								// the day's running volume-weighted price, weighting Open at bar
								// upBuffer[0] and the High-Low midpoint elsewhere. Example: kn 100
								// over gn 200 and a bar with High 104, Low 102, Volume 100 gives
								// (103*100 + 100*200) / 300 = 101.
								if(on > 0) {
									levels[i+(step-j)*minuteCount].SetExtraValue(on);
									kn = on;
								}
								else {
									if(gn+levels[i+(step-j)*minuteCount].Volume > 0) {
										if(i == upBuffer[0]) {
											kn = (levels[i+(step-j)*minuteCount].Open*levels[i+(step-j)*minuteCount].Volume+kn*gn)/(gn+levels[i+(step-j)*minuteCount].Volume);
										}
										else {
											kn = ((levels[i+(step-j)*minuteCount].High+levels[i+(step-j)*minuteCount].Low)*0.5*levels[i+(step-j)*minuteCount].Volume+kn*gn)/(gn+levels[i+(step-j)*minuteCount].Volume);
										}
									}
									levels[i+(step-j)*minuteCount].SetExtraValue(kn);
								}

								if(levels[i+(step-j)*minuteCount].Volume > 0) {									
									gn += levels[i+(step-j)*minuteCount].Volume;
								}
							}
							if(offsetAdjustment == -1) {
								offsetAdjustment = i+(step-j)*minuteCount;
							}
						}
						else if(i+(step-j)*minuteCount > 0 && !double.IsNaN(levels[i+(step-j)*minuteCount-1].Volume)) {
							int le = 0;
							if(j ==1) {
								le = -1;	
							}
							levels[i+(step-j)*minuteCount].SetBarData(it, levels[i+(step-j)*minuteCount-1].Close, levels[i+(step-j)*minuteCount-1].Close, levels[i+(step-j)*minuteCount-1].Close, levels[i+(step-j)*minuteCount-1].Close, le, 0,0,0,0);
							levels[i+(step-j)*minuteCount].SetExtraValue(kn);
						}
						else {
							levels[i+(step-j)*minuteCount].SetTime(it);
						}

						// Moves one minute ahead until the last minute of session k, then jumps to
						// the next session's open; after the final session's last minute the time
						// is left as is.
						if(ixn.Hour * 60+ixn.Minute < curt.SessionCloses[k].Hour*60 + curt.SessionCloses[k].Minute -1) {
							ixn = ixn.AddMinutes(1);
						}
						else if(k < curt.SessionCount-1) {
							k = k +1;
							ixn = new DateTime(ixn.Year, ixn.Month, ixn.Day, curt.SessionOpens[k].Hour, curt.SessionOpens[k].Minute, 0);
						}
					}
				}
				// firstIndex and offset point at the last bar before the newest day's block.
				firstIndex = nodeCount -1;
				offset = firstIndex;
				// The series are attached only after every bar exists, each with its interval in
				// minutes; the default one takes Constants.CurrentIndex instead.
				series3 = new AggregateSeries();
				series3.Attach(this, (int)Interval.Minutes3);
				series5 = new AggregateSeries();
				series5.Attach(this, (int)Interval.Minutes5);
				series10 = new AggregateSeries();
				series10.Attach(this, (int)Interval.Minutes10);
				series30 = new AggregateSeries();
				series30.Attach(this, (int)Interval.Minutes30);
				seriesDefault = new AggregateSeries();
				seriesDefault.Attach(this, Constants.CurrentIndex);
			}
		}


		/// <summary>
		/// Appends to the day file; nothing is written unless isReady is set.
		/// </summary>
		public void Save() {
			string spath = AppSettings.AppPaths.DayFilePath(instrument.Code);
			if (isReady == false) {
				return;
			}

			using(FileStream fs = new FileStream(spath,FileMode.Append,FileAccess.Write,FileShare.Read)) {
				using(BinaryWriter bw = new BinaryWriter(fs)) {
					// With player offset 0 and firstIndex 599, writing starts at 600, the first
					// bar of the newest day; a negative start is clamped to 0.
					int istart = firstIndex+ App.Import.BoardPlayer.CurrentOffset + 1;

					if(istart<0) {
						istart = 0;
					}
					for(int i=istart;i<nodeLimit; i++) {
						BarRecord kvx = levels[i];
						// Null bars, NaN volumes and the -1 filler bars are not written.
						if(kvx != null && !double.IsNaN(kvx.Volume) && kvx.Volume > -1) {
							bw.Write(Convert.ToInt32(kvx.Time));
							if(!double.IsNaN(kvx.Open)) {
								bw.Write((float)kvx.Open);
							}
							else {
								// Field order matches the 44 bytes Load reads; a NaN price is
								// written as int 0, four zero bytes that read back as float 0.
								bw.Write(0);
							}
							if(!double.IsNaN(kvx.High)) {
								bw.Write((float)kvx.High);
							}
							else {
								bw.Write(0);
							}	
							if(!double.IsNaN(kvx.Low)) {
								bw.Write((float)kvx.Low);
							}
							else {
								bw.Write(0);
							}
							if(!double.IsNaN(kvx.Close)) {
								bw.Write((float)kvx.Close);
							}
							else {
								bw.Write(0);
							}
							bw.Write((int)kvx.Volume);
							bw.Write((int)kvx.Band1);
							bw.Write((int)kvx.Band2);
							bw.Write((int)kvx.Band3);
							bw.Write((int)kvx.Band4);
							bw.Write((float)kvx.Extra);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each SeriesN property and the BucketN property of the same interval return the same
		/// object, typed as IndicatorBase or AggregateSeries.
		/// </summary>
		public IndicatorBase Series3 {
			get{
				return series3;
			}
		}

		public IndicatorBase Series5 {
			get{
				return series5;
			}
		}

		public IndicatorBase Series10 {
			get{
				return series10;
			}
		}

		public IndicatorBase Series30 {
			get{
				return series30;
			}
		}

		public IndicatorBase SeriesDefault {
			get{
				return seriesDefault;
			}
		}

		public AggregateSeries Bucket3 {
			get{
				return series3;
			}
		}

		public AggregateSeries Bucket5 {
			get{
				return series5;
			}
		}

		public AggregateSeries Bucket10 {
			get{
				return series10;
			}
		}

		public AggregateSeries Bucket30 {
			get{
				return series30;
			}
		}

		public AggregateSeries BucketDefault {
			get{
				return seriesDefault;
			}
		}

		/// <summary>
		/// Time of the last and first grid bar; both read levels, which Load builds and Dispose
		/// clears.
		/// </summary>
		public override int UpperBound {
			get{
				return levels[nodeLimit-1].Time;
			}
		}

		public override int LowerBound {
			get{
				return levels[0].Time;
			}
		}

		/// <summary>
		/// Calls Release on every series, so Load must have run first.
		/// </summary>
		public override void Dispose() {
			series3.Release();
			series5.Release();
			series10.Release();
			series30.Release();
			seriesDefault.Release();
			levels = null;
			isDisposed = true;
			
		}

    }		

}

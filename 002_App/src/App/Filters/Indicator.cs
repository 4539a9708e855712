/*
 * Base for chart indicators. It holds an index, a display order, names and drawing options, and
 * subclasses supply ComputeValue, CanCompute and BuildLabel. BarRecord.GetIndicatorValue uses
 * Index as the slot for cached values, treats a negative index as uncached, and calls CanCompute
 * before ComputeValue.
 */
using System;
using System.Windows.Forms;
using App.Charts;
using App.Data;


namespace App.Filters
{
    using App.Evaluation;

    /// <summary>
    ///     追加されたG指標クラスの基底クラスです.
    /// </summary>
    abstract class Indicator
    {
        /// <summary>
        ///     指標番号
        /// </summary>
        protected int SourceIndex;

        /// <summary>
        ///     新しい指標番号
        /// </summary>
        protected int DisplayIndex;

        /// <summary>
        ///     指標名
        /// </summary>
        protected string Title;

        /// <summary>
        ///     指標表示名(？)
        /// </summary>
        protected string Description;

        protected string Subtitle;

        /// <summary>
        ///     グラフの色
        /// </summary>
        protected ValueFilter Pen;

        /// <summary>
        ///     ライン・バーの横線の本数
        /// </summary>
        protected RankLimit Fill;

        protected Severity Axis;

        protected MarkerKind Marker;

        protected Permissions Mode;

        protected string Formula;

        protected Mode Palette;

        protected Range2 Source;


        /// <summary>
        ///     指標値を計算します
        /// </summary>
        /// <param name="bar"></param>
        /// <returns></returns>
        public abstract double ComputeValue(BarRecord bar);

        /// <summary>
        ///     指標を計算できるか判定します
        /// </summary>
        /// <param name="bar"></param>
        /// <returns></returns>
        public abstract bool CanCompute(BarRecord bar);

        public abstract string BuildLabel(Instrument instrument);


        /// <summary>
        /// Index and Order start equal. Only Order can change later, so the cache slot stays fixed
        /// while the display position moves. The drawing mode starts as Permissions.All and Source
        /// starts as null.
        /// </summary>
        public Indicator(int index, string title, string description)
        {
            SourceIndex = index;
            DisplayIndex = index;
            Title = title;
            Description = description;
            Mode = Permissions.All;
            this.Source = null;
        }

        /// <summary>
        /// Fixed at construction; BarRecord uses it as the cache slot, and a negative value means
        /// no slot.
        /// </summary>
        public int Index
        {
            get { return this.SourceIndex; }
        }

        public int Order
        {
            get { return this.DisplayIndex; }
            set { DisplayIndex = value; }
        }

        public string Name
        {
            get { return this.Title; }
            set { this.Title = value; }
        }

        public string Caption
        {
            get { return this.Description; }
        }

        public Severity AxisSide
        {
            get { return this.Axis; }
            set { this.Axis = value; }
        }

        public string Tooltip
        {
            get { return this.Subtitle; }
            set { this.Subtitle = value; }
        }

        /// <summary>
        ///     グラフの描画物
        /// </summary>
        public Permissions DrawShape
        {
            get { return this.Mode; }
            set { this.Mode = value; }
        }

        public string FormulaText
        {
            get { return this.Formula; }
            set { this.Formula = value; }
        }

        public Mode Colors
        {
            get { return this.Palette; }
            set { this.Palette = value; }
        }

        /// <summary>
        ///     グラフの色
        /// </summary>
        public ValueFilter PenKind
        {
            get { return this.Pen; }
            set { this.Pen = value; }
        }

        /// <summary>
        ///     ライン・バーの横線の本数
        /// </summary>
        public RankLimit FillKind
        {
            get { return this.Fill; }
            set { this.Fill = value; }
        }

        public MarkerKind MarkerKind
        {
            get { return this.Marker; }
            set { this.Marker = value; }
        }

        /// <summary>
        /// Returns Source, which the constructor sets to null; subclasses may override this to
        /// supply a provider.
        /// </summary>
        protected virtual Range2 Provider
        {
            get { return this.Source; }
        }
    }

}

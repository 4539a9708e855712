/*
 * A watch-list instrument whose CreateIndicator asks the shared cache for its indicator instead of
 * building one.
 */
namespace App.Data
{
	/// <summary>
	/// 監視リストの一銘柄。足データは InstrumentCache が保持する ScheduleBuilder。
	/// </summary>
	internal class InstrumentInfo : Instrument
	{
		public InstrumentInfo( string name, int code, Group exchange, InstrumentCache cache )
			: base( name, code, exchange, cache )
		{
		}

		public override IndicatorBase CreateIndicator()
		{
			return cache.GetIndicator( this );
		}
	}
}

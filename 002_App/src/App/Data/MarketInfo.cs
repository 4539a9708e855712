namespace App.Data
{
	/// <summary>
	/// 銘柄の名前・市場・種別 (SettingsWriter.BrandIndex に銘柄コードで登録される)。
	/// </summary>
	public class MarketInfo
	{
		public string name;	// 銘柄名
		public int code;
		public string market;	// 市場
		public string kind;	// 種別

		public MarketInfo( string name, int code, string market, string kind )
		{
			this.name = name;
			this.code = code;
			this.market = market;
			this.kind = kind;
		}
	}
}

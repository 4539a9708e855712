namespace App.Data
{
	/// <summary>
	/// 銘柄の名前・市場・種別 (SettingsWriter.BrandIndex に銘柄コードで登録される)。
	/// </summary>
	public class MarketInfo
	{
		public string ckg;	// 銘柄名
		public int code;
		public string cki;	// 市場
		public string ckj;	// 種別

		public MarketInfo( string name, int code, string market, string kind )
		{
			ckg = name;
			this.code = code;
			cki = market;
			ckj = kind;
		}
	}
}

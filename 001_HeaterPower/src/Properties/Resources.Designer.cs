namespace HeaterPower.Properties
{
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	// 此類別是自動利用類似 StronglyTypedResourceBuilder
	// 類別的工具透過一個工具, 例如 ResGen 或 Visual Studio 來建立的。
	// 若要加入或移除成員, 請編輯 .ResX 檔, 然後重新執行 ResGen
	// (利用 /str 選項), 或重建 VS 專案。
	internal class Resources
	{

		private static System.Resources.ResourceManager _resMgr;

		private static System.Globalization.CultureInfo _resCulture;

		internal Resources()
		{
		}

		/// <summary>
		///   傳回這個類別所使用的快取的 ResourceManager 執行個體。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((object.ReferenceEquals(_resMgr, null)))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HeaterPower.Properties.Resources", typeof(Resources).Assembly);
					_resMgr = temp;
				}
				return _resMgr;
			}
		}

		/// <summary>
		///   覆寫目前執行緒的 CurrentUICulture 屬性, 對
		///   所有資源查閱都利用此強型別資源類別。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return _resCulture;
			}
			set
			{
				_resCulture = value;
			}
		}
	}
}

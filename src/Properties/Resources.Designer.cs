namespace DML2.Properties {
    /// <summary>
    ///   厳密に型指定されたリソース クラスなどのリソースを検索するためのメソッドを備え、強く型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DML2.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource Lookup にスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon IconApp {
            get {
                object obj = ResourceManager.GetObject("IconApp", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Dm {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Dm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Folder {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Folder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Log01 {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Log01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Log02 {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Log02", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Mail {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_20x20_Tm {
            get {
                object obj = ResourceManager.GetObject("Img_20x20_Tm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Auto {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Auto", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Export {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Export", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Import {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Import", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Log {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Log", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_MailRecv {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_MailRecv", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Sd {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Sd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A BitMap of the icon object similar to (Bitmap).
        /// </summary>
        internal static System.Drawing.Bitmap Img_32x36_Stop {
            get {
                object obj = ResourceManager.GetObject("Img_32x36_Stop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   温度履歴
        ///に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
    }
}

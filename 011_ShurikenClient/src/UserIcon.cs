using System;
using System.Windows.Media.Imaging;

namespace ShurikenClient {
	/// <summary>
	/// ユーザーアイコン情報クラス
	/// </summary>
	public class UserIcon {
		/// <summary>
		/// アバター画像の数
		/// </summary>
		public const int PRESET_AVATAR_COUNT = 50;

		public String AvatarImagePath {
			get;
			set;
		}

		public BitmapSource AvatarImageAsBitmapSource {
			get {
				BitmapImage bmp = new BitmapImage();
				bmp.BeginInit();
				// OnLoad reads the whole file at EndInit, so the file is not kept open afterwards.
				bmp.CacheOption = BitmapCacheOption.OnLoad;
				// AvatarImagePath must be an absolute path or URI, or the Uri constructor throws.
				bmp.UriSource = new Uri(AvatarImagePath);
				bmp.EndInit();
				return bmp;
			}
		}

		public UserIcon(String avatarImagePath) {
			AvatarImagePath = avatarImagePath;
		}
	}
}

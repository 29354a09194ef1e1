using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ShurikenClient {
	/// <summary>
	/// カスタムイベント:TextChanged
	/// </summary>
	public class CustomTextChangedEvent {

		private System.Windows.Threading.DispatcherTimer Timer;  //タイマーイベント

		private TextBox _TextBox;  //TextBox

		//Common
		private bool IsImeInput;  //IME入力中か？

		//CustomTextChangedEvent
		private bool IsTextChanged;  //TextChangedイベント中か？

		private System.Text.Encoding EncSJis = System.Text.Encoding.GetEncoding("shift_jis");


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CustomTextChangedEvent() {

			//カスタムTextChangedイベント
			this.Timer = new System.Windows.Threading.DispatcherTimer();
			this.Timer.Tick += this.Timer_Tick;
			// A zero interval makes the tick run on the next dispatcher pass, after the current
			// TextChanged handling and the Text assignment have finished.
			this.Timer.Interval = new TimeSpan(0, 0, 0, 0, 0);
		}


		#region "当クラスが直接利用するイベント"

		/// <summary>
		/// TextChangedイベント
		/// </summary>
		/// <param name="t">TextBox</param>
		public void AddTextChangedEventHander(TextBox t) {
			if (t == null) return ;

			//カスタムIMEイベント登録
			System.Windows.Input.TextCompositionManager.AddPreviewTextInputHandler(t, this.OnPreviewTextInput);
			System.Windows.Input.TextCompositionManager.AddPreviewTextInputStartHandler(t, this.OnPreviewTextInputStart);
			System.Windows.Input.TextCompositionManager.AddPreviewTextInputUpdateHandler(t, this.OnPreviewTextInputUpdate);

			//カスタムTextChangedイベント登録（文字列をバイト長で制限）
			t.TextChanged += this.OnTextChanged;
		}

		/// <summary>
		/// 文字列をバイト長で制限するイベント
		/// </summary>
		/// <param name="sender">TextBox.Object</param>
		/// <param name="e">EventArgs</param>
		private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
			// While the IME is composing, the text holds unconfirmed characters, so trimming waits
			// until composition ends.
			if (this.IsImeInput) return;
			// Assigning Text below raises TextChanged again; this flag skips that one re-entrant
			// call and is cleared by it.
			if (this.IsTextChanged) {  //連続実行禁止
				this.IsTextChanged = false;
				return;
			}

			TextBox txtBox = sender as TextBox;
			// MaxLength is used as a Shift_JIS byte limit, not a character count, so a full-width
			// character counts as 2 against it.
			if (txtBox == null || this.EncSJis.GetByteCount(txtBox.Text) <= txtBox.MaxLength) return;  //文字数オーバーでない

			//文字数が多すぎる場合、削る
			this.IsTextChanged = true;
			// Replacing Text moves the caret, which is why the timer puts it back at the end
			// afterwards.
			txtBox.Text = this.getText(txtBox.Text, txtBox.MaxLength);

			this._TextBox = txtBox;
			this.Timer.Start();
		}

		/// <summary>
		/// タイマーイベント（フォーカス外し・TextChanged発生後、カーソルを常に末尾に配置）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timer_Tick(object sender, EventArgs e) {
			this.Timer.Stop();
			this._TextBox.Select(this._TextBox.Text.Length, 0);
		}

		/// <summary>
		/// 文字列をバイト単位で制限する
		/// </summary>
		/// <param name="target">対象の文字列</param>
		/// <param name="byteCount">バイト長</param>
		/// <returns>制限・適用後の文字列</returns>
		private string getText(string target, int byteCount) {
			int i = 0;
			int bytes = 0;

			// Counts bytes per character and stops before the one that would exceed the limit.
			// With a limit of 5, "ab" plus two 2-byte characters (6 bytes) keeps "ab" plus one of
			// them (4 bytes).
			for (i = 0; i < target.Length; i++) {
				bytes += this.EncSJis.GetByteCount(target.Substring(i, 1));
				if (bytes > byteCount) break;
			}
			return target.Substring(0, i);
		}
		#endregion "当クラスが直接利用するイベント"

		#region "当クラスからイベント指定の対象とするイベント"
		/// <summary>
		/// IME入力終了イベント
		/// </summary>
		/// <param name="sender">IMEイベントが発生したコントロール</param>
		/// <param name="e">TextCompositionEventArgs</param>
		private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
			this.IsImeInput = false;  //IME入力終了
		}

		/// <summary>
		/// IME入力開始イベント
		/// </summary>
		/// <param name="sender">IMEイベントが発生したコントロール</param>
		/// <param name="e">TextCompositionEventArgs</param>
		private void OnPreviewTextInputStart(object sender, System.Windows.Input.TextCompositionEventArgs e) {
			this.IsImeInput = true;  //IME入力中
		}

		/// <summary>
		/// IME入力変化中イベント
		/// </summary>
		/// <param name="sender">IMEイベントが発生したコントロール</param>
		/// <param name="e">TextCompositionEventArgs</param>
		private void OnPreviewTextInputUpdate(object sender, System.Windows.Input.TextCompositionEventArgs e) {
			// An empty composition string means the composition was cancelled or cleared, so no
			// final input event may follow.
			if (e.TextComposition.CompositionText.Length == 0) this.IsImeInput = false;  //IME入力終了
		}

		#endregion "当クラスからイベント指定の対象とするイベント"
	}
}

/*
 * Wraps a MediaLinkData item with its index, icon, link text and fact text for display; the
 * checked flag is the only value that can change and raise a notification.
 */
using FTM.Shared.ViewModels;
using TaldaTor.Shared.CustomDataProviders;
using System;

using System.Windows.Media;

namespace FTM.Media.Views {
	public class MediaLinkDataViewModel:ViewModelBase {
		private bool _isChecked;
		private MediaLinkData _dataItem;
		private int _index;

		public MediaLinkDataViewModel(MediaLinkData dataItem,int index, bool isChecked, ImageSource icon, string linkText, string factText) {
			_isChecked = isChecked;
			_dataItem = dataItem;
			_index = index;
			Icon = icon;
			LinkText = linkText;
			FactText = factText;
		}

		public bool IsChecked {
			get {
				return _isChecked;
			}
			set {
				// Notifies only on a real change, so assigning the current value raises no event.
				if (value != _isChecked) {
					_isChecked = value;
					RaisePropertyChanged("IsChecked");
				}
			}
		}

		public ImageSource Icon { get; }
		public string LinkText { get; }
		public string FactText { get; }

		public MediaLinkData DataItem {
			get {
				return _dataItem;
			}
		}

		public int Index {
			get {
				return _index;
			}
		}
	}
}

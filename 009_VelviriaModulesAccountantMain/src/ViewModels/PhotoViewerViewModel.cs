/*
 * A dialog view model that shows one image: when the dialog opens, it builds the image source from
 * the "key" parameter.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class PhotoViewerViewModel: BindableBase, IDialogAware
    {
		private string source;

		public string Source
		{
			get { return source; }
			set { SetProperty(ref source, value); }
		}

		public PhotoViewerViewModel()
		{

		}

		public string Title => "مشاهده تصویر";

		public event Action<IDialogResult> RequestClose;

		public bool CanCloseDialog()
		{
			return true;
		}

		public void OnDialogClosed()
		{
			
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
			var key = parameters.GetValue<string>("key");
			// The key is appended to a fixed base address with no separator handling or escaping.
			Source = "https://media-bucket.storage.example/" + key;
		}
	}
}

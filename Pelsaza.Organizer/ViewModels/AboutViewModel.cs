/*
 * Sets the page title and a command that opens a fixed web page through the platform's URI
 * handler.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
	public class AboutViewModel : BaseViewModel
	{
		public AboutViewModel()
		{
			Title = "За нас";
			OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://info.organizer.example/")));
		}

		public ICommand OpenWebCommand { get; }
	}
}

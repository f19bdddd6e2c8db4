/*
 * Declares the update window's log text and the database versions before and after the update.
 */
using System;

namespace NordaVio.PresentationLayer.Model
{
	public interface IUpdateModel
	{
		string LogText { get; set; }
		Version OldVersion { get; set; }
		Version NewVersion { get; set; }
	}
}

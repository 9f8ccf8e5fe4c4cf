/*
 * Static hub for application-wide notifications: subscribers attach handlers to its static events,
 * and any part of the program raises them through the matching On... methods, which do nothing
 * when no handler is attached. Five events (settings, app event, language, camera list, view
 * document) have explicit accessors that remove a handler before adding it, so subscribing the
 * same delegate twice still leaves one registration. Those accessors are marked Synchronized,
 * which for static members locks on the type. Handlers stay registered until removed because all
 * state is static. Only OnAppEvent catches handler exceptions; the other raisers let them reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using Peldatro.AudioVideoFormats;
using System.Runtime.CompilerServices;

namespace VideoSource
{
	public class AppEvents
	{
		/// <summary>событие изменения статуса панели</summary>
		public static event StatusChanged VideoPanelChangeStatusEvent;

		/// <summary>событие миинимизации приложения</summary>
		public static event AppMinimize AppMinimizeEvent;

		/// <summary>Событие максимизации приложения</summary>
		public static event AppMaximize AppMaximizeEvent;

		/// <summary>
		/// Backing delegate for AppSettingsChanged; only OnAppSettingsChanged invokes it.
		/// </summary>
		private static AppSettingsChanged appSettingsChanged;

		/// <summary> событие изменение настроек приложения</summary>
		public static event AppSettingsChanged AppSettingsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing first keeps subscription idempotent: adding handler H twice leaves [H],
				// so H runs once per raise instead of twice.
				appSettingsChanged -= value;
				appSettingsChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				appSettingsChanged -= value;
			}
		}

		private static Peldatro.ApplicationLog.AppEvent appEventOccur;

		public static event Peldatro.ApplicationLog.AppEvent AppEventOccur
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Same remove-then-add rule written with Delegate.Remove/Combine; Remove yields
				// null once the last handler is gone, which the null check in OnAppEvent relies
				// on.
				appEventOccur = (Peldatro.ApplicationLog.AppEvent)Delegate.Remove(appEventOccur, value);
				appEventOccur = (Peldatro.ApplicationLog.AppEvent)Delegate.Combine(appEventOccur, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				appEventOccur = (Peldatro.ApplicationLog.AppEvent)Delegate.Remove(appEventOccur, value);
			}
		}

		/// <summary>
		/// Shares the AppSettingsChanged delegate type, so language handlers receive the new
		/// language as a plain object.
		/// </summary>
		private static AppSettingsChanged languageChanged;

		/// <summary>событие смены языка</summary>
		public static event AppSettingsChanged LanguageChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				languageChanged -= value;
				languageChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				languageChanged -= value;
			}
		}
		private static AppSettingsChanged _CamListChanged;

		/// <summary>событие изменения списка камер</summary>
		public static event AppSettingsChanged CamListChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_CamListChanged -= value;
				_CamListChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_CamListChanged -= value;
			}
		}

		/// <summary>
		/// Backing delegate for ViewDocChangedEvent, invoked only by OnViewDocChangedEvent with the
		/// document and screen id.
		/// </summary>
		private static ViewDocChanged _ViewDocChangedEvent;
		/// <summary>событие смены вьюдока</summary>
		public static event ViewDocChanged ViewDocChangedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_ViewDocChangedEvent -= value;
				_ViewDocChangedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_ViewDocChangedEvent -= value;
			}
		}

		/// <summary>
		/// Оболочка для вызова события AppMinimizeEvent
		/// </summary>
		public static void OnAppMinimizeEvent()
		{
			if (AppMinimizeEvent != null)
				AppMinimizeEvent();
		}

		/// <summary>
		/// Оболочка для вызова события AppMaximizeEvent
		/// </summary>
		public static void OnAppMaximizeEvent()
		{
			if (AppMaximizeEvent != null)
				AppMaximizeEvent();
		}
		/// <summary>
		/// Passes the view document and screen id unchanged to every subscriber.
		/// </summary>
		public static void OnViewDocChangedEvent(object viewdoc, int screenID)
		{
			if (_ViewDocChangedEvent != null)
				_ViewDocChangedEvent(viewdoc, screenID);
		}

		/// <summary>
		/// вызывает событие наступления события в приложении
		/// </summary>
		/// <param name="Event"> событие</param>
		public static void OnAppEvent(Peldatro.ApplicationLog.IAMAppEvent Event)
		{
			if (appEventOccur != null)
			{
				// A ThreadAbortException is swallowed without logging; any other handler exception
				// is wrapped with the event in EventRaisedProcessingException and published, so it
				// never reaches the caller, but handlers after the failing one in the list are not
				// run.
				try { appEventOccur(Event); }
				catch (System.Threading.ThreadAbortException) { }//no log, it's ok
				catch (Exception e) { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventRaisedProcessingException(Event, e)); }
			}
		}

		/// <summary>
		/// метод происходит при смене статуса панели
		/// </summary>
		public static void OnVideoPanellStatusChanged(object sender, object status)
		{
			if (VideoPanelChangeStatusEvent != null)
			{
				// Unlike OnAppEvent, an exception from a handler propagates to whoever raised the
				// event.
				VideoPanelChangeStatusEvent(sender, status);
			}
		}

		/// <summary>
		/// метод происходит при смене настроек приложения
		/// </summary>
		public static void OnAppSettingsChanged(object settings)
		{
			if (appSettingsChanged != null)
			{
				appSettingsChanged(settings);
			}
		}

		/// <summary>
		/// метод происходит при смене языка приложения
		/// </summary>
		public static void OnLanguageChanged(object language)
		{
			if (languageChanged != null)
			{
				languageChanged(language);
			}
		}
		/// <summary>
		/// Forwards the camera list object unchanged to the handlers registered through
		/// CamListChanged.
		/// </summary>
		public static void OnCamListChanged(object CamList)
		{
			if (_CamListChanged != null)
			{
				_CamListChanged(CamList);
			}
		}
	}
}

/*
 * Keeps one static list of live events and mirrors it onto a notification form and the intercom
 * list. Publish logs an event and creates the form on the UI thread, through the context given to
 * SetupContext, the first time a notification event arrives; it also starts a background loop. It
 * then merges repeated incoming calls, may fold missed calls into a MissedCallsEvent group, and
 * posts the form update. About once a second the loop rebuilds what the form shows for the current
 * DisplayedEvents mode and retires events whose Timeout has elapsed. eventList is shared by the UI
 * thread and the loop and is guarded by eventListLock.
 */
namespace Peldatro.Intercom.EventManagement
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	using System.Data;
	using System.Threading;
	using System.ComponentModel;
	
	using System.Windows.Forms;
	
	using log4net;
	using Microsoft.ApplicationBlocks.ExceptionManagement;
	
	using Peldatro.Intercom;
	using Peldatro.Intercom.Components;
	using Peldatro.Intercom.Forms;
	using Peldatro.Intercom.Recording;
	using Peldatro.Intercom.Settings;
	using Peldatro.ApplicationEnviroment;
	
	/// <summary>
	/// Every member is static, so one list and one form serve the whole process. SetupContext must
	/// run before the first notification event is published, because Publish marshals work through
	/// syncContext.
	/// </summary>
	public class EventManager
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(EventManager));
		
		/// <summary>
		/// Live published events. It may hold a MissedCallsEvent group, and missed calls inside
		/// that group are then no longer separate entries. Both the UI thread and the event loop
		/// read and change it.
		/// </summary>
		private static List<BaseEvent>	eventList = new List<BaseEvent>();
		/// <summary>
		/// Guards eventList. Monitor locks are reentrant, so GetMissedCallsEvent can call
		/// Unpublish, which locks again, while Publish already holds this lock.
		/// </summary>
		private static object eventListLock = new object();
		/// <summary>
		/// Pause in milliseconds between passes of the event loop, so form refresh and timeout
		/// checks run about once a second.
		/// </summary>
		private static int eventCheckInterval = 1000;
		
		/// <summary>
		/// Backing delegate for the event below; add and remove combine into it directly.
		/// </summary>
		private static IncomingCallNotificationClickedHandler	incomingCallNotificationClicked;
		public static event IncomingCallNotificationClickedHandler IncomingCallNotificationClicked
		{
			add		{ incomingCallNotificationClicked = (IncomingCallNotificationClickedHandler)Delegate.Combine(incomingCallNotificationClicked, value); }
			remove	{ incomingCallNotificationClicked = (IncomingCallNotificationClickedHandler)Delegate.Remove(incomingCallNotificationClicked, value); }
		}
		
		private static MissedCallNotificationClickedHandler		missedCallNotificationClicked;
		public static event MissedCallNotificationClickedHandler MissedCallNotificationClicked
		{
			add		{ missedCallNotificationClicked = (MissedCallNotificationClickedHandler)Delegate.Combine(missedCallNotificationClicked, value); }
			remove	{ missedCallNotificationClicked = (MissedCallNotificationClickedHandler)Delegate.Remove(missedCallNotificationClicked, value); }
		}
		
		private static MissedCallsNotificationClickedHandler	missedCallsNotificationClicked;
		public static event MissedCallsNotificationClickedHandler MissedCallsNotificationClicked
		{
			add		{ missedCallsNotificationClicked = (MissedCallsNotificationClickedHandler)Delegate.Combine(missedCallsNotificationClicked, value); }
			remove	{ missedCallsNotificationClicked = (MissedCallsNotificationClickedHandler)Delegate.Remove(missedCallsNotificationClicked, value); }
		}
		
		
		/// <summary>
		/// Invokes each subscriber separately. An exception in one is wrapped with the event's
		/// Source and published through ExceptionManager, and the remaining subscribers still run.
		/// Nothing happens when there are no subscribers.
		/// </summary>
		private static void OnIncomingCallNotificationClicked(INotificationEvent evt)
		{
			if (incomingCallNotificationClicked != null)
			{
				foreach (Delegate del in incomingCallNotificationClicked.GetInvocationList())
				{
					IncomingCallNotificationClickedHandler handler = (IncomingCallNotificationClickedHandler)del;
					try
					{
						handler(evt);
					}
					catch (Exception ex)
					{
						Exception aex = new Exception(string.Format(ErrorMessages.EvtManOnIncomingCallNotificationClickedError,
						                                            (evt as BaseEvent).Source.ToString()), ex);
						ExceptionManager.Publish(aex);
					}
				}
			}
		}
		
		/// <summary>
		/// Same per-subscriber isolation as the incoming-call variant, for clicks on a single
		/// missed call notification.
		/// </summary>
		private static void OnMissedCallNotificationClicked(INotificationEvent evt)
		{
			if (missedCallNotificationClicked != null)
			{
				foreach (Delegate del in missedCallNotificationClicked.GetInvocationList())
				{
					MissedCallNotificationClickedHandler handler = (MissedCallNotificationClickedHandler)del;
					try
					{
						handler(evt);
					}
					catch (Exception ex)
					{
						Exception aex = new Exception(string.Format(ErrorMessages.EvtManOnMissedCallNotificationClickedError,
						                                            (evt as BaseEvent).Source.ToString()), ex);
						ExceptionManager.Publish(aex);
					}
				}
			}
		}
		
		/// <summary>
		/// Handles a click on the grouped missed-calls notification. The form first switches to
		/// published missed calls, then subscribers receive the group's MissedCalls list rather
		/// than the event itself.
		/// </summary>
		private static void OnMissedCallsNotificationClicked(INotificationEvent evt)
		{
			// When there are no matching missed calls, SetDisplayedEvents only shows a message and
			// keeps the current mode; subscribers are called either way.
			SetDisplayedEvents(NotificationFormDisplayedEvents.MissedCallsPublished);
			
			if (missedCallsNotificationClicked != null)
			{
				foreach (Delegate del in missedCallsNotificationClicked.GetInvocationList())
				{
					MissedCallsNotificationClickedHandler handler = (MissedCallsNotificationClickedHandler)del;
					try
					{
						handler((evt as MissedCallsEvent).MissedCalls);
					}
					catch (Exception ex)
					{
						Exception aex = new Exception(ErrorMessages.EvtManOnMissedCallsNotificationClickedError, ex);
						ExceptionManager.Publish(aex);
					}
				}
			}
		}
		
		/// <summary>
		/// Created by the first notification event in Publish and released by ShutDown.
		/// notificationFormLock keeps two publishing threads from both creating it.
		/// </summary>
		private static NotificationForm notificationForm;
		private static object notificationFormLock = new object();
		
		/// <summary>
		/// AllEvents shows every visible notification. The two missed-call modes list missed calls
		/// one by one, and MissedCallsAll also includes those hidden from AllEvents (see
		/// GetMissedCalls).
		/// </summary>
		public enum NotificationFormDisplayedEvents { AllEvents, MissedCallsPublished, MissedCallsAll, }
		/// <summary>
		/// Current form mode, set only through SetupContext and SetDisplayedEvents.
		/// </summary>
		public static NotificationFormDisplayedEvents DisplayedEvents { get; private set; }
		
		public static bool IsNotificationFormVisible
		{
			// False before the first notification event creates the form, and again after
			// ShutDown.
			get { return notificationForm != null && notificationForm.Visible; }
		}
		
		/// <summary>
		/// Runs _eventWorker_DoWork; started together with the form and stopped by ShutDown.
		/// </summary>
		private static BackgroundWorker eventWorker;
		/// <summary>
		/// UI thread context. Send blocks until the delegate has run there; Post queues it and
		/// returns.
		/// </summary>
		private static SynchronizationContext syncContext;
		
		/// <summary>
		/// Call on startup, before any notification event is published; it also resets the mode to
		/// AllEvents.
		/// </summary>
		public static void SetupContext(SynchronizationContext context)
		{
			syncContext = context;
			DisplayedEvents = NotificationFormDisplayedEvents.AllEvents;
		}
		
		/// <summary>
		/// Only writes the text to the log at Info level; nothing is shown.
		/// </summary>
		public static void Publish(string msg)
		{
			if (log.IsInfoEnabled)
				log.Info("Event: " + msg);
		}
		
		/// <summary>
		/// Routes one event by the interfaces it implements: log text, notification handling, and
		/// forwarding to IntercomManager. A notification event that matches one already listed is
		/// merged into that entry rather than added. Any failure is rethrown wrapped with the
		/// event's text.
		/// </summary>
		public static void Publish(BaseEvent evt)
		{
			try
			{
				if (evt is ILogEvent)
					Publish((evt as ILogEvent).CreateLogString());
				
				if (evt is INotificationEvent)
				{
					INotificationEvent notifEvt = evt as INotificationEvent;
					
					// The lock covers only the creation check, so the form and the worker are
					// created once. The form is built on the UI thread and placed either inside
					// the full-screen form or above the tray.
					lock (notificationFormLock)
					if (notificationForm == null)
					{
						syncContext.Send(delegate
						{
							notificationForm = new NotificationForm(DisplayedEvents);
							if (DisplayManager.Instance.IsFullscreenMode)
								SetNotificationFormFullScreen(DisplayManager.Instance.ActiveForm);
							else
								SetNotificationFormAboveTrayIcon(null);
						}, null);
						
						// The event loop starts alongside the form and keeps running until
						// ShutDown cancels it.
						eventWorker = new BackgroundWorker();
						eventWorker.DoWork += new DoWorkEventHandler(_eventWorker_DoWork);
						eventWorker.WorkerSupportsCancellation = true;
						eventWorker.RunWorkerAsync();
					}
					
					BaseEvent listEvt;
					lock (eventListLock)
						listEvt = eventList.ContainsExt(evt);
					// When the match is an IncomingCallEvent, the listed event absorbs this one.
					// Its last call time and call count are updated, and its recording resumes if
					// it has one.
					if (listEvt is IncomingCallEvent)
					{
						(listEvt as IncomingCallEvent).LastCall = evt.CreationTime;
						(listEvt as IncomingCallEvent).CallNumber++;
						
						if ((listEvt as IncomingCallEvent).Record != null)
							RecordingManager.Instance.ResumeRecording((listEvt as IncomingCallEvent).Record);
					}
					
					// Only events with no listed match go into the list or into the missed-calls
					// group.
					if (listEvt == null)
					{
						if (notifEvt is IncomingCallEvent)
						{
							(notifEvt as IncomingCallEvent).StartRecording();
							
							// A new incoming call pulls the form back from a missed-call mode to
							// AllEvents when its intercom allows call notifications. Send makes
							// the switch finish before NeedToAddToForm checks the mode.
							if (DisplayedEvents != NotificationFormDisplayedEvents.AllEvents && (evt.Source as Peldatro.Intercom.Components.Intercom).Settings.ShowCallNotification)
							{
								syncContext.Send(delegate { SetDisplayedEvents(NotificationFormDisplayedEvents.AllEvents); }, null);
							}
						}
						
						lock (eventListLock)
						{
							// A missed call joins the group only when GetMissedCallsEvent finds or
							// builds one and that group is still visible in AllEvents. If
							// AddMissedCall refuses the call, it is listed on its own.
							MissedCallsEvent missLstEvt = null;
							bool addedToMissedCallsEvent = false;
							
							if (notifEvt is MissedCallEvent)
							{
								missLstEvt = GetMissedCallsEvent();
							}
							
							if (missLstEvt != null && missLstEvt.ShowInAllEventsMode)
							{
								addedToMissedCallsEvent = missLstEvt.AddMissedCall(evt as MissedCallEvent);
							}
							
							if (!addedToMissedCallsEvent)
								eventList.Add(evt);
						}
					}
					
					List<MissedCallEvent> missedToEventList;
					// Decides from the mode and intercom settings whether the form shows the
					// event. For a MissedCallsEvent it can also hand back missed calls that leave
					// the group and must return to the list.
					if (NeedToAddToForm(notifEvt, out missedToEventList))
					{
						// A disposed form gets no update, but the event stays in the list.
						if (!notificationForm.IsDisposed)
						{
							// Post returns at once, so the form work below runs later on the UI
							// thread with the captured listEvt and notifEvt.
							syncContext.Post(delegate
							{
								if (!notificationForm.Visible)
								{
									if (notificationForm.Parent != null)
									{
										notificationForm.Parent.Visible = true;
									}
									notificationForm.Visible = true;
								}
								
								
								// Checking a case of MissedCallEvent, because if MissedCallsEvent.ShowInAllEventsMode is false
								// event isn't published by standard way, but only on "Missed calls" button is pushed
								if (notifEvt is MissedCallEvent)
								{
									// This reads eventList on the UI thread under
									// eventListLock.
									MissedCallsEvent missLstEvt;
									lock (eventListLock)
										missLstEvt = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
									if (missLstEvt != null && missLstEvt.ShowInAllEventsMode)
									{
										// With a visible group, the form receives the group only
										// while it has no NotificationPanel yet, and the missed
										// call itself is not published separately.
										if (missLstEvt.NotificationPanel == null)
										{
											notificationForm.Publish(missLstEvt);
										}
										return;
									}
								}
								
								// For a repeated incoming call the listed instance is published,
								// so the form gets the object that carries the updated count and
								// stays in the list.
								notificationForm.Publish(listEvt != null ? (listEvt as INotificationEvent) : notifEvt);
							}, null);
						}
						
						// Only the first instance of an incoming call subscribes to clicks, and
						// only when it is shown. A repeat is disposed because the listed instance
						// has taken over its data.
						if (notifEvt is IncomingCallEvent)
						{
							if (listEvt == null)
							{
								notifEvt.NotificationClicked += new EventNotificationClickedHandler(OnIncomingCallNotificationClicked);
							}
							else
							{
								(evt as IncomingCallEvent).Dispose();
							}
						}
					}
					
					// A new missed call subscribes to clicks whether or not it was shown now,
					// since GetMissedCalls can still list it in a missed-call mode.
					if (listEvt == null && notifEvt is MissedCallEvent)
					{
						notifEvt.NotificationClicked += new EventNotificationClickedHandler(OnMissedCallNotificationClicked);
					}
					
					// Missed calls that NeedToAddToForm moved out of the group go back into the
					// list. This runs under eventListLock.
					if (missedToEventList != null)
						lock (eventListLock)
							eventList.AddRange(missedToEventList);
					
				}
				
				// Independent of the notification path: an event implementing both interfaces goes
				// to the form and to the intercom list.
				if (evt is IIntercomListEvent)
				{
					IntercomManager.Instance.Publish(evt);
				}
			}
			catch (Exception ex)
			{
				// Callers receive a plain Exception with the original as its inner exception.
				throw new Exception(string.Format(ErrorMessages.PublishEventError, evt.ToString()), ex);
			}
		}
		
		/// <summary>
		/// Rules in order: hidden events never show in AllEvents, and incoming calls show only in
		/// AllEvents. A group depends on its contents, and single calls follow their intercom's
		/// ShowCallNotification or ShowMissedCallsNotification. For example, a visible
		/// MissedCallEvent in MissedCallsPublished mode passes the first two checks and is shown if
		/// ShowMissedCallsNotification is set. Any other notification type throws
		/// NotImplementedException.
		/// </summary>
		private static bool NeedToAddToForm(INotificationEvent evt, out List<MissedCallEvent> missedToEventList)
		{
			missedToEventList = null;
			
			/* В режиме AllEvents события, скрытые из этого режима, не отображаются. */
			if (DisplayedEvents == NotificationFormDisplayedEvents.AllEvents && !evt.ShowInAllEventsMode)
				return false;
			
			/* IncomingCallEvent отображается только в режиме AllEvents. */
			if (evt is IncomingCallEvent && DisplayedEvents != NotificationFormDisplayedEvents.AllEvents)
				return false;
			
			if (evt is MissedCallsEvent)
			{
				List<MissedCallEvent> missToPubl;
				MissedCallsEvent missLstEvt = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
				// ContainsMissedToPublish fills missedToEventList with calls that leave the group,
				// and missToPubl is discarded. The group is shown when ContainsMissedPublished(4)
				// returns a list; otherwise the result of ContainsMissedToPublish decides.
				bool containsMissedToPublish = missLstEvt != null && missLstEvt.ContainsMissedToPublish(4, out missToPubl, out missedToEventList);
				if (eventList.ContainsMissedPublished(4) != null)
					return true;
				return containsMissedToPublish;
			}
			
			// From here on, the event's Source is cast to an Intercom, and its settings decide.
			IntercomSettings settings = ((evt as BaseEvent).Source as Peldatro.Intercom.Components.Intercom).Settings;
			if (evt is IncomingCallEvent)
				return settings.ShowCallNotification;
			if (evt is MissedCallEvent)
				return settings.ShowMissedCallsNotification;
			
			throw new NotImplementedException(string.Format(ErrorMessages.EvtManUnsupportedEvtTypeError, evt.GetType().Name));
		}
		
		/// <summary>
		/// Returns the listed group, or builds one when ContainsMissedPublished(3) yields
		/// separately published missed calls. Those calls are then removed from the list and the
		/// form, but not the intercom list, through Unpublish. Returns null when neither a group
		/// nor such calls exist.
		/// </summary>
		private static MissedCallsEvent GetMissedCallsEvent()
		{
			MissedCallsEvent missLstEvt = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
			if (missLstEvt != null)
				return missLstEvt;
			
			List<MissedCallEvent> missPub = eventList.ContainsMissedPublished(3);
			if (missPub != null)
			{
				missLstEvt = new MissedCallsEvent(missPub);
				missLstEvt.NotificationClicked += new EventNotificationClickedHandler(OnMissedCallsNotificationClicked);
				
				eventList.Add(missLstEvt);
				/* Отменить публикацию MissedCallEvent'ов, так как они теперь входят в MissedCallsEvent. */
				foreach (MissedCallEvent evt in missPub)
				{
					Unpublish(evt, true, false);
				}
			}
			
			return missLstEvt;
		}
		
		/// <summary>
		/// Clears everything: each listed event leaves the form and IntercomManager and is
		/// disposed, then the list is emptied. The form must already exist; any failure is wrapped.
		/// </summary>
		public static void Unpublish()
		{
			try
			{
				lock (eventListLock)
				{
					for (int i = 0; i < eventList.Count; i++)
					{
						notificationForm.Unpublish(eventList[i] as INotificationEvent, true);
						IntercomManager.Instance.Unpublish(eventList[i], true);
						eventList[i].Dispose();
					}
					
					eventList.Clear();
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.UnpublishEventsError, "INotificationEvent"), ex);
			}
		}
		
		/// <summary>
		/// Removes one event by reference. A MissedCallEvent that is not a list entry is looked for
		/// inside the group; when RemoveMissedCall returns the remaining calls, they go back into
		/// the list and the group is dropped. The flags choose whether the form and IntercomManager
		/// are told. The event is not disposed here.
		/// </summary>
		public static void Unpublish(BaseEvent evt, bool fromNotificationForm = false, bool fromIntercomListForm = true)
		{
			try
			{
				bool removed = false;
				lock (eventListLock)
				{
					for (int i = 0; i < eventList.Count; i++)
					{
						if (evt == eventList[i])
						{
							eventList.Remove(evt);
							removed = true;
							break;
						}
					}
				}
				if (!removed && evt is MissedCallEvent)
				{
					/* MissedCallEvent может быть запакован в MissedCallsEvent. */
					MissedCallsEvent missLstEvt = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
					if (missLstEvt != null)
					{
						List<MissedCallEvent> missToEvt = missLstEvt.RemoveMissedCall(evt as MissedCallEvent);
						if (missToEvt != null)
						{
							/* Оставшиеся MissedCallEvent'ы возвращаются в список событий,
							 * а MissedCallsEvent удаляется. */
							lock (eventListLock)
							{
								foreach (MissedCallEvent mEvt in missToEvt)
									eventList.Add(mEvt);
								eventList.Remove(missLstEvt);
							}
						}
					}
				}
				
				if (fromNotificationForm && evt is INotificationEvent)
				{
					notificationForm.Unpublish(evt as INotificationEvent, true);
				}
				
				if (fromIntercomListForm)
				{
					IntercomManager.Instance.Unpublish(evt, true);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.UnpublishEventError, evt.ToString()), ex);
			}
		}
		
		/// <summary>
		/// Removes every listed instance of evtType, subclasses included, from the list, form and
		/// IntercomManager, and disposes it. For MissedCallEvent the group is emptied too: its
		/// calls leave IntercomManager one by one, then the group is removed and disposed.
		/// </summary>
		public static void Unpublish(Type evtType)
		{
			try
			{
				lock (eventListLock)
				{
					/* Delete specified events. */
					for (int i = 0; i < eventList.Count; i++)
					{
						BaseEvent evt = eventList[i];
						if (evtType.IsInstanceOfType(evt))
						{
							eventList.Remove(evt);
							notificationForm.Unpublish(evt as INotificationEvent, true);
							IntercomManager.Instance.Unpublish(evt, true);
							evt.Dispose();
							
							// Steps back because Remove shifted the next entry into slot i. With
							// [A, B] both matching, removing A at 0 moves B to 0, and i-- makes
							// the loop check 0 again; without it B would be skipped.
							i--;
						}
					}
					
					/* If unpublishing events have MissedCallEvent type, then delete MissedCallsEvent too. */
					if (evtType.Equals(typeof(MissedCallEvent)))
					{
						MissedCallsEvent missLstEvt = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
						if (missLstEvt != null)
						{
							// Takes element 0 each time, relying on RemoveMissedCall to shrink
							// MissedCalls so the loop ends.
							while (missLstEvt.MissedCalls.Count > 0)
							{
								MissedCallEvent mEvt = missLstEvt.MissedCalls[0];
								missLstEvt.RemoveMissedCall(mEvt);
								IntercomManager.Instance.Unpublish(mEvt, true);
							}
							
							eventList.Remove(missLstEvt);
							missLstEvt.Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.UnpublishEventsError, evtType.Name), ex);
			}
		}
		
		/// <summary>
		/// Like the type overload, but limited to events whose Source is the very same object as
		/// source, and with no group handling. Returns the removed, already disposed events in list
		/// order.
		/// </summary>
		public static List<BaseEvent> Unpublish(object source, Type evtType)
		{
			try
			{
				var removedEvents = new List<BaseEvent>();
				lock (eventListLock)
				{
					for (int i = 0; i < eventList.Count; i++)
					{
						BaseEvent evt = eventList[i];
						if (evtType.IsInstanceOfType(evt) && evt.Source == source)
						{
							// An incoming call removed this way has its recording marked
							// AnsweredCall.
							if (evt is IncomingCallEvent && (evt as IncomingCallEvent).Record != null)
							{
								RecordingManager.Instance.SetRecordAttribute((evt as IncomingCallEvent).Record, RecordAttributes.AnsweredCall);
							}
							
							eventList.Remove(evt);
							removedEvents.Add(evt);
							notificationForm.Unpublish(evt as INotificationEvent, true);
							IntercomManager.Instance.Unpublish(evt, true);
							evt.Dispose();
							
							i--;
						}
					}
				}
				
				return removedEvents;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.UnpublishEventsFromSourceError, evtType.Name, source.ToString()), ex);
			}
		}
		
		/// <summary>
		/// Searches every missed call, grouped or not. It unpublishes the first whose Record equals
		/// record from the list, form and intercom list; later matches stay.
		/// </summary>
		public static void Unpublish(BaseRecord record)
		{
			// Проверить MissedCallEvents.
			foreach (MissedCallEvent mc in GetMissedCalls(NotificationFormDisplayedEvents.MissedCallsAll))
			{
				if (mc.Record != null && mc.Record.Equals(record))
				{
					Unpublish(mc, true, true);
					break;
				}
			}
		}
		
		/// <summary>
		/// Marks the event hidden from AllEvents. A hidden group is replaced in eventList by its
		/// missed calls at the same position, so they keep its place. The group object leaves the
		/// list but is not disposed.
		/// </summary>
		public static void HideInAllEventsMode(INotificationEvent evt)
		{
			evt.ShowInAllEventsMode = false;
			
			if (evt is MissedCallsEvent)
			{
				/* При скрытии MissedCallsEvent нужно расширить список событий MissedCallEvent'ами,
				 * так как сейчас MissedCallEvent'ы заключены в оболочку MissedCallsEvent. */
				
				BaseEvent baseEvt = evt as BaseEvent;
				
				lock (eventListLock)
				{
					int index = eventList.IndexOf(baseEvt);
					if (index >= 0)
					{
						eventList.Remove(baseEvt);
						eventList.InsertRange(index, (evt as MissedCallsEvent).MissedCalls);
					}
				}
			}
			else if (evt is MissedCallEvent)
			{
				evt.ShowInAllEventsMode = false;
			}
		}
		
		/// <summary>
		/// Event loop on the worker thread. Each pass sleeps, builds the display list, and updates
		/// the form through syncContext.Send. It then removes timed-out events and cleans them up
		/// on the UI thread. An error in a pass is published and the loop continues.
		/// </summary>
		private static void _eventWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			SendOrPostCallback processEventsOnTimeout = null;
			List<BaseEvent> timedOutEvents = new List<BaseEvent>();
			// Uses the application culture for text built on this thread. The name is set only
			// when empty, since a thread's Name can be assigned only once.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "Intercom event pump";
			
			while (!eventWorker.CancellationPending)
			{
				System.Threading.Thread.Sleep(eventCheckInterval);
				// Checked again after the sleep, so a cancel during the pause ends the loop before
				// the form is touched; ShutDown disposes the form right after cancelling.
				if (eventWorker.CancellationPending)
					return;
				
				try
				{
					/* Get a list of notification events, which should be publiched on notification form. This method
					 * synchronizes access to collection by its own.*/
					var eventsToShow = GetEventsToShowOnNotificationForm();
					
					syncContext.Send(delegate
					{
						// A form closed by the user is left alone. An empty display list clears a
						// visible form and hides it.
						if (notificationForm != null && !notificationForm.IsDisposed && !notificationForm.ClosedByUser)
						{
							if (eventsToShow.Count > 0)
							{
								notificationForm.UpdateNotificationList(eventsToShow);
								if (!notificationForm.TopMost)
								{
									notificationForm.TopMost = true;
								}
								
								if (!notificationForm.Visible)
								{
									if (notificationForm.Parent != null)
									{
										notificationForm.Parent.Visible = true;
									}
									notificationForm.Visible = true;
								}
							}
							else if (notificationForm.Visible)
							{
								notificationForm.UpdateNotificationList(eventsToShow);
								notificationForm.Visible = false;
							}
						}
					}, null);
					
					lock (eventListLock)
					{
						// Age is measured from CreationTime. With Timeout 30 and an event created
						// 31 seconds ago, 31 >= 30, so the event is removed. Events with Timeout 0
						// or less never expire here.
						DateTime requestTime = DateTime.Now;
						timedOutEvents.Clear();
						for (int i = 0; i < eventList.Count; i++)
						{
							INotificationEvent notificationEvent = eventList[i] as INotificationEvent;
							if (notificationEvent != null && notificationEvent.Timeout > 0)
							{
								if (requestTime.Subtract(eventList[i].CreationTime).TotalSeconds >= notificationEvent.Timeout)
								{
									timedOutEvents.Add(eventList[i]);
									eventList.Remove(eventList[i]);
									i--;
								}
							}
						}
					}
					
					if (timedOutEvents.Count > 0)
					{
						if (processEventsOnTimeout == null)
						{
							// Built once and reused. It reads timedOutEvents, which is refilled
							// each pass, and Send blocks until it finishes, so the list does not
							// change while it runs.
							processEventsOnTimeout = delegate(object eventsList)
							{
								// Unpublishing only BaseEvent's.
								foreach (BaseEvent evt in timedOutEvents)
								{
									if (evt != null)
										IntercomManager.Instance.Unpublish(evt, false);
								}
								
								// Each entry is an INotificationEvent, as only those were
								// collected above. Each leaves the form, gets OnTimedOut and is
								// disposed.
								foreach (INotificationEvent evt in timedOutEvents)
								{
									if (evt != null)
									{
										// Note that this event is from event list and not from notification form per se.
										notificationForm.Unpublish(evt, true);
										evt.OnTimedOut();
										(evt as BaseEvent).Dispose();
									}
								}
							};
						}
						
						syncContext.Send(processEventsOnTimeout, null);
					}
				}
				catch (Exception ex)
				{
					Exception aex = new Exception(ErrorMessages.EvtManRuntimeError, ex);
					ExceptionManager.Publish(aex);
				}
			}
		}
		
		/// <summary>
		/// Builds the list the loop shows. In AllEvents the group is shown whole when
		/// ContainsMissedToPublish(4) says so; otherwise its missPubl calls are shown one by one.
		/// Other events need ShowInAllEventsMode, an Intercom source and the matching setting.
		/// Missed-call modes use GetMissedCalls.
		/// </summary>
		private static List<INotificationEvent> GetEventsToShowOnNotificationForm()
		{
			var resultList = new List<INotificationEvent>();
			
			// Internal service lists
			var missedToEvtList = new List<MissedCallEvent>();
			var oldMissedList = new List<MissedCallEvent>();
			MissedCallsEvent missLstEvt = null;
			
			lock (eventListLock)
			{
				List<MissedCallEvent> unpacked;
				IntercomSettings settings;
				List<MissedCallEvent> missPubl;
				
				switch(DisplayedEvents)
				{
					case NotificationFormDisplayedEvents.AllEvents :
						foreach (BaseEvent evt in eventList)
						{
							/* Only BaseEvents, which are implementing INotificationEvent, should be displayed
							 * on notification form. */
							if (evt is INotificationEvent)
							{
								if (evt is MissedCallsEvent)
								{
									missLstEvt = evt as MissedCallsEvent;
									
									unpacked = null;
									if (missLstEvt.ContainsMissedToPublish(4, out missPubl, out unpacked))
									{
										resultList.Add(evt as INotificationEvent);
									}
									else
									{
										resultList.AddRange(missPubl);
									}
									
									/* Если также есть MissedCallEvent'ы, которые требуется публиковать... */
									if (unpacked != null)
									{
										missedToEvtList.AddRange(unpacked);
									}
									
								}
								else if ((evt as INotificationEvent).ShowInAllEventsMode &&
								         evt.Source != null &&
								         evt.Source is Peldatro.Intercom.Components.Intercom)
								{
									settings = (evt.Source as Peldatro.Intercom.Components.Intercom).Settings;
									if (evt is IncomingCallEvent && settings.ShowCallNotification)
									{
										resultList.Add(evt as INotificationEvent);
									}
									else if (evt is MissedCallEvent && settings.ShowMissedCallsNotification)
									{
										// Only missed calls met after the group in list order are
										// absorbed into it; earlier ones were already added to
										// resultList on their own.
										if (missLstEvt != null)
										{
											missLstEvt.AddMissedCall(evt as MissedCallEvent);
											oldMissedList.Add(evt as MissedCallEvent);
										}
										else
										{
											resultList.Add(evt as INotificationEvent);
										}
									}
								}
							}
						}
						
						// List edits wait until after the foreach, since changing eventList while
						// enumerating it would throw.
						foreach (MissedCallEvent evt in oldMissedList)
							eventList.Remove(evt);
						
						if (missedToEvtList != null)
							eventList.AddRange(missedToEvtList);
						
						break;
						
					case NotificationFormDisplayedEvents.MissedCallsPublished :
					case NotificationFormDisplayedEvents.MissedCallsAll :
						List<MissedCallEvent> missList = GetMissedCalls(DisplayedEvents);
						
						foreach (MissedCallEvent evt in missList)
							resultList.Add(evt);
						
						break;
				}
			}
			
			return resultList;
		}

		/// <summary>
		/// Switches the form mode and refills the form. A missed-call mode with no matching calls
		/// only shows the NoMissedCalls message and leaves the mode unchanged. It touches the form
		/// directly, so it runs on the UI thread, as Publish arranges through syncContext.Send.
		/// </summary>
		public static void SetDisplayedEvents(NotificationFormDisplayedEvents dispEvents)
		{
			List<MissedCallEvent> missedCalls = null;
			
			if (dispEvents != NotificationFormDisplayedEvents.AllEvents)
			{
				missedCalls = GetMissedCalls(dispEvents);
				if (missedCalls.Count == 0)
				{
					MsgBox.Show(null, Peldatro.Intercom.Messages.NoMissedCalls, MsgBoxLevel.Message, null, MessageBoxButtons.OK, null);
					return;
				}
			}
			
			// The form is emptied before republishing, so nothing from the old mode remains.
			DisplayedEvents = dispEvents;
			notificationForm.UnpublishAll();
			notificationForm.SetDisplayedEvents(DisplayedEvents);
			
			int count = 0;
			switch(DisplayedEvents)
			{
				case NotificationFormDisplayedEvents.AllEvents :
					List<MissedCallEvent> missedToEventList = new List<MissedCallEvent>();
					lock (eventListLock)
					{
						foreach (INotificationEvent evt in eventList)
						{
							List<MissedCallEvent> missedToEventListIter;
							if (NeedToAddToForm(evt, out missedToEventListIter))
							{
								notificationForm.Publish(evt);
								count++;
							}
							
							if (missedToEventListIter != null)
								missedToEventList.AddRange(missedToEventListIter);
						}
						// Calls released from the group are added after the loop, so eventList
						// does not change while it is enumerated.
						eventList.AddRange(missedToEventList);
					}
					break;
					
				case NotificationFormDisplayedEvents.MissedCallsPublished :
				case NotificationFormDisplayedEvents.MissedCallsAll :
					foreach (MissedCallEvent evt in missedCalls)
					{
						notificationForm.Publish(evt);
						count++;
					}
					break;
			}
			
			// The form is made visible only when something was published; with count 0 it keeps
			// its current state.
			if (!notificationForm.Visible && count > 0)
			{
				if (notificationForm.Parent != null)
				{
					notificationForm.Parent.Visible = true;
				}
				notificationForm.Visible = true;
			}
		}

		/// <summary>
		/// Collects separately listed missed calls: all of them in MissedCallsAll, otherwise only
		/// those with ShowInAllEventsMode. Every call inside the group is added whatever its flag,
		/// and the result is sorted with MissedCallEventComparer.
		/// </summary>
		public static List<MissedCallEvent> GetMissedCalls(NotificationFormDisplayedEvents dispEvents)
		{
			try
			{
				List<MissedCallEvent> missedCalls = new List<MissedCallEvent>();
				// A null result means there are no separately listed missed calls to add.
				List<BaseEvent> manyMissedCalls = eventList.ContainsExt(typeof(MissedCallEvent), 1);
				if (manyMissedCalls != null)
				{
					foreach (MissedCallEvent evt in manyMissedCalls)
					{
						if (dispEvents == NotificationFormDisplayedEvents.MissedCallsAll
						    || evt.ShowInAllEventsMode)
							missedCalls.Add(evt);
					}
					
					manyMissedCalls.Clear();
					manyMissedCalls = null;
				}
				
				MissedCallsEvent missedCallsEvent = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
				if (missedCallsEvent != null)
				{
					missedCalls.AddRange(missedCallsEvent.MissedCalls);
				}
				
				missedCalls.Sort(new MissedCallEventComparer());
				
				return missedCalls;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("EventManager.GetMissedCalls({0})", dispEvents.ToString()), ex);
			}
		}
		
		/// <summary>
		/// Compares Source by reference. For MissedCallEvent the group's members are checked as
		/// well, since grouped calls are not list entries.
		/// </summary>
		public static bool HasEventsFor(Peldatro.Intercom.Components.Intercom source, Type evtType)
		{
			Func<BaseEvent, bool> comparer = delegate(BaseEvent item) 
			{
				return item.Source == (object)source;
			};
			
			IEnumerable<BaseEvent> col = eventList.Where<BaseEvent>(comparer);
			foreach (BaseEvent evt in col)
			{
				if (evtType.IsInstanceOfType(evt))
				{
					return true;
				}
			}
			
			
			if (evtType == typeof(MissedCallEvent))
			{
				var missedList = (MissedCallsEvent)eventList.ContainsExt(typeof(MissedCallsEvent));
				if (missedList != null)
				{
					Func<MissedCallEvent, bool> missedComparer = delegate(MissedCallEvent item) 
					{
						return item.Source == (object)source;
					};
					
					if (missedList.MissedCalls.Where<MissedCallEvent>(missedComparer).Count() > 0)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Repositions an existing form. TopMost is forced only outside full-screen mode, where the
		/// form is a child of the full-screen form.
		/// </summary>
		public static void UpdateNotificationFormLocation()
		{
			if (notificationForm != null)
			{
				notificationForm.SetLocation();
				if (!Peldatro.Intercom.Components.DisplayManager.Instance.IsFullscreenMode)
					notificationForm.TopMost = true;
			}
		}
		
		/// <summary>
		/// Embeds the form in parent as a non top-level child, only when parent is on the primary
		/// screen; otherwise nothing changes, not even the location.
		/// </summary>
		public static void SetNotificationFormFullScreen(IntercomForm parent)
		{
			if (!Screen.FromControl(parent).Primary) {
				return;
			}
			if (notificationForm != null)
			{
				notificationForm.TopLevel = false;
				notificationForm.TopMost = false;
				parent.AddNotificationForm(notificationForm);
			}
			
			UpdateNotificationFormLocation();
		}
		
		/// <summary>
		/// Detaches the form from formerParent (null skips this step). Only if that succeeds does
		/// the form become a top-level topmost window again. The location is updated in every case.
		/// </summary>
		public static void SetNotificationFormAboveTrayIcon(IntercomForm formerParent)
		{
			if (notificationForm != null)
			{
				bool success = true;
				
				if (formerParent != null)
				{
					success = formerParent.RemoveNotificationForm(notificationForm);
				}
				
				if (success)
				{
					notificationForm.TopLevel = true;
					notificationForm.TopMost = true;
					
					/* Если не ставить ShowInTaskbar = false, то НАД form-parent'ом в FullScreen режиме будет отображаться
					 * форма уведомлений в Taskbar'е. */
					notificationForm.ShowInTaskbar = false;
				}
			}
			
			UpdateNotificationFormLocation();
		}
		
		
		
		/// <summary>
		/// Records of every missed call, grouped or not, skipping missing or Deleted records,
		/// ordered by BaseRecordBeginDateComparer_DSC.
		/// </summary>
		public static List<BaseRecord> GetMissedCallsRecords()
		{
			List<BaseRecord> recs = new List<BaseRecord>();
			
			foreach (MissedCallEvent evt in GetMissedCalls(NotificationFormDisplayedEvents.MissedCallsAll))
			{
				if (evt.Record != null && evt.Record.Status != RecordStatus.Deleted)
				{
					recs.Add(evt.Record);
				}
			}
			
			recs.Sort(new BaseRecordBeginDateComparer_DSC());
			
			return recs;
		}
		
		/// <summary>
		/// Same filter as GetMissedCallsRecords, but it stops at the first match and does not sort.
		/// </summary>
		public static bool HasMissedCallsRecords
		{
			get
			{
				foreach (MissedCallEvent evt in GetMissedCalls(NotificationFormDisplayedEvents.MissedCallsAll))
				{
					if (evt.Record != null && evt.Record.Status != RecordStatus.Deleted)
					{
						return true;
					}
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// CancelAsync only requests a stop; the loop notices within one eventCheckInterval. The
		/// form is disposed and cleared, so a later notification event creates a new form and
		/// worker.
		/// </summary>
		public static void ShutDown()
		{
			if (eventWorker != null && eventWorker.IsBusy)
				eventWorker.CancelAsync();
			
			if (notificationForm != null)
			{
				notificationForm.Dispose();
				notificationForm = null;
			}
		}
	}
}

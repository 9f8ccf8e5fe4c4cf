/*
 * Carries a request to confirm saving a setting, together with its category, the camera channels
 * that would stop, and an optional callback for when saving finishes. All values except
 * IsRequestAccepted are fixed in the constructor. Handlers set IsRequestAccepted to accept the
 * request; it starts as false, so the request counts as declined if no handler sets it.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.Camera
{
	/// <summary>
	///     Входные аргументы события запроса подтверждения
	///     на сохранение перезагружаемой настройки
	/// </summary>
	public class SaveSettingsNeededArgs : EventArgs
	{
		/// <summary>
		///     Настройка, для сохранения которой запрашивается подтверждение
		/// </summary>
		public Object Settings { get; private set; }

		/// <summary>
		///     Категория настройки, для сохранения которой запрашивается подтверждение
		/// </summary>
		public SettingsCategory Category { get; private set; }

		/// <summary>
		///     Вернуть <b>True</b> для того, чтобы создатель события сохранил настройку, в противном
		///     случае настройка остается неизменной
		/// </summary>
		public Boolean IsRequestAccepted { get; set; }

		/// <summary>
		///     Список каналов, которые должны будут выключиться для сохранения настройки
		/// </summary>
		public List<IAMCamera> AffectedChannels { get; private set; }

		/// <summary>
		///     Коллбэк, который будет вызван после завершения сохранения
		/// </summary>
		public SaveSettingsFinishCallBack SaveFinishCallback { get; }

		/// <summary>
		///     Конструктор
		/// </summary>
		/// <param name="settings">Настройка, для сохранения которой запрашивается подтверждение</param>
		/// <param name="category">Категория настройки, для сохранения которой запрашивается подтверждение</param>
		/// <param name="cams">Каналы, которые должны будут выключиться для сохранения настройки</param>
		/// <param name="saveFinishCallBack">Коллбэк, который будет вызван после завершения сохранения</param>
		public SaveSettingsNeededArgs(Object settings, SettingsCategory category,
			List<IAMCamera> cams = null, SaveSettingsFinishCallBack saveFinishCallBack = null)
		{
			Settings = settings;
			Category = category;
			// A null cams leaves AffectedChannels null rather than empty, so readers must check
			// for null.
			if (cams != null)
			{
				// The caller's list is kept by reference, so later changes to it show through
				// here.
				AffectedChannels = cams;
			}
			// May be null when no callback was passed.
			SaveFinishCallback = saveFinishCallBack;
		}
	}
}

/*
 * Represents a schedule time slot with a name, a start, a finish and an active flag. Every
 * property setter that gets a new value goes through one generic helper. That helper first raises
 * a cancellable "changing" event and only then stores the value and raises "changed". Equality and
 * hashing are value-based over all four fields. ToString renders the slot as "H:mm - H:mm", and a
 * string constructor parses the "active_start_finish" form. Clone copies the values together with
 * the "changed" subscribers.
 */
namespace VideoSource {
  using System;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;

  public class ScheduleElement: ICloneable {
    /// <summary>
    /// Each add/remove accessor is marked Synchronized, so subscribing and unsubscribing lock on
    /// this instance; the same pattern repeats for all eight events.
    /// </summary>
    public event ScheduleElementChangingHandler NameChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        nameChanging += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        nameChanging -= value;
      }
    }

    public event ScheduleElementChangingHandler StartChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        startChanging += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        startChanging -= value;
      }
    }

    public event ScheduleElementChangingHandler FinishChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        finishChanging += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        finishChanging -= value;
      }
    }

    public event ScheduleElementChangingHandler ActiveChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        activeChanging += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        activeChanging -= value;
      }
    }

    public event ScheduleElementChangedHandler NameChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        nameChanged += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        nameChanged -= value;
      }
    }

    public event ScheduleElementChangedHandler StartChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        startChanged += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        startChanged -= value;
      }
    }

    public event ScheduleElementChangedHandler FinishChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        finishChanged += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        finishChanged -= value;
      }
    }

    public event ScheduleElementChangedHandler ActiveChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        activeChanged += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        activeChanged -= value;
      }
    }

    public delegate void ScheduleElementChangedHandler(object sender);
    /// <summary>
    /// All "changing" subscribers receive one shared CancelEventArgs, so the Cancel value left
    /// after the last handler runs decides whether the change is applied.
    /// </summary>
    public delegate void ScheduleElementChangingHandler(object sender, CancelEventArgs e);

    /// <summary>
    /// Backing delegates are protected, so subclasses can reach them directly; Clone copies only
    /// the four "changed" ones.
    /// </summary>
    protected ScheduleElementChangingHandler nameChanging = null;
    protected ScheduleElementChangingHandler startChanging = null;
    protected ScheduleElementChangingHandler finishChanging = null;
    protected ScheduleElementChangingHandler activeChanging = null;
    protected ScheduleElementChangedHandler nameChanged = null;
    protected ScheduleElementChangedHandler startChanged = null;
    protected ScheduleElementChangedHandler finishChanged = null;
    protected ScheduleElementChangedHandler activeChanged = null;

    private string name;
    private DateTime start;
    private DateTime finish;
    private bool active;

    public string Name {
      get { return name; }
      set {
        // The inequality check means assigning the current value raises no events; for strings it
        // compares content, not references.
        if(name != value) this.onChangeProperty(nameChanging, nameChanged, ref name, value);
      }
    }

    public DateTime Start {
      get { return start; }
      set {
        if(start != value) this.onChangeProperty(startChanging, startChanged, ref start, value);
      }
    }

    public DateTime Finish {
      get { return finish; }
      set {
        if(finish != value) this.onChangeProperty(finishChanging, finishChanged, ref finish, value);
      }
    }

    public bool Active {
      get { return active; }
      set {
        if(active != value) this.onChangeProperty(activeChanging, activeChanged, ref active, value);
      }
    }

    /// <summary>
    /// Shared by all four setters; `result` is the backing field passed by ref. For example, if
    /// Start is 8:00 and a StartChanging handler sets Cancel while Start is being set to 9:00,
    /// start stays 8:00 and StartChanged is not raised.
    /// </summary>
    private void onChangeProperty<T>(ScheduleElementChangingHandler changing, ScheduleElementChangedHandler changed, ref T result, T value) {
      CancelEventArgs args = new CancelEventArgs();
      // With no subscribers the call is skipped, Cancel stays false, and the value is always
      // stored.
      changing?.Invoke(this, args);

      if(!args.Cancel) {
        result = value;
        changed?.Invoke(this);
      }
    }
    /// <summary>
    /// Форматтирование значений свойств в строку для РАБОТЫ ИЗВНЕ библиотеки
    /// </summary>
    /// <returns>Строка формата H:mm - H:mm</returns>
    public override string ToString() {
      string tmpfinish;
      // A finish at midnight of a later day prints as "24:00" so a slot ending at day's end reads
      // as e.g. "22:00 - 24:00" rather than "22:00 - 0:00". Whole dates are compared, so a finish
      // on the 1st of the next month also prints "24:00".
      if(finish.Date > start.Date && finish.ToString("H:mm") == "0:00") {
        tmpfinish = start.ToString("H:mm") + " - " + "24:00";
      } else {
        // Otherwise both times print in 24-hour form without a leading zero on the hour, e.g.
        // "8:05 - 9:30"; dates are not shown, so a finish earlier than the start prints as it is.
        tmpfinish = start.ToString("H:mm") + " - " + finish.ToString("H:mm");
      }
      return tmpfinish;
    }

    public static bool operator ==(ScheduleElement scheduleElement1, ScheduleElement scheduleElement2) {
      // object.Equals is used instead of == to avoid recursing into this operator; it returns true
      // only when both sides are null.
      if(object.Equals(scheduleElement1, null) || object.Equals(scheduleElement2, null))
        return object.Equals(scheduleElement1, scheduleElement2);
      // DateTime.Equals compares ticks only, so two slots whose times differ only in Kind count as
      // equal.
      if(scheduleElement1.start.Equals(scheduleElement2.start)
        && scheduleElement1.finish.Equals(scheduleElement2.finish)
        && scheduleElement1.active == scheduleElement2.active 
        && scheduleElement1.name == scheduleElement2.name) {
        return true;
      } else {
        return false;
      }
    }

    public static bool operator !=(ScheduleElement scheduleElement1, ScheduleElement scheduleElement2) {
      return !(scheduleElement1 == scheduleElement2);
    }

    public override int GetHashCode() {
      // Value-based hash over the same fields Equals compares, so equal slots hash alike.
      return start.GetHashCode() ^ finish.GetHashCode() ^ active.GetHashCode()
        ^ (name == null ? 0 : name.GetHashCode());
    }

    public override bool Equals(object obj) {
      // A non-ScheduleElement gives null here; the null test below goes through the overloaded
      // operator's null branch.
      ScheduleElement objAsPart = obj as ScheduleElement;
      if(objAsPart == null) {
        return false;
      }
      return objAsPart == this;
    }
    /// <summary>
    /// По умолчанию расписание не активно
    /// </summary>
    public ScheduleElement() {
      // Name stays null, and ToString on a default instance gives "0:00 - 0:00".
      start = DateTime.MinValue;
      finish = DateTime.MinValue;
      active = false;
    }

    /// <summary>
    /// Name is left null.
    /// </summary>
    public ScheduleElement(DateTime start, DateTime finish, bool active) {
      this.start = start;
      this.finish = finish;
      this.active = active;
    }

    public ScheduleElement(DateTime start, DateTime finish, string name) {
      this.start = start;
      this.finish = finish;
      this.name = name;
      this.active = false;
    }
    /// <summary>
    /// Конструктор члена расписания по строковому представлению элемента расписания активность_начало_конец
    /// </summary>
    /// <param name="elem">Строковое представление расписания</param>
    public ScheduleElement(string elem) {
      // Expects "active_start_finish", e.g. "True_08:00_09:00", which gives an active slot from
      // 8:00 to 9:00 on the current date, since a time-only string parses with today's date. Fewer
      // than three fields throw, extra fields are ignored, and Name is not set.
      string[] scheduleElemFields = elem.Split('_');
      this.active = Convert.ToBoolean(scheduleElemFields[0]);
      this.start = Convert.ToDateTime(scheduleElemFields[1]);
      this.finish = Convert.ToDateTime(scheduleElemFields[2]);
    }

    /// <summary>
    /// The object initializer writes fields directly, bypassing the property setters, so building
    /// the copy raises no events.
    /// </summary>
    public object Clone() {
      // Times are copied as values, keeping full precision and Kind. Only "changed" subscribers
      // are copied; the copy starts with no "changing" handlers, so nothing can veto its edits.
      return new ScheduleElement {
        start = this.start,
        finish = this.finish,
        active = this.active,
        name = this.name,
        nameChanged = this.nameChanged,
        startChanged = this.startChanged,
        finishChanged = this.finishChanged,
        activeChanged = this.activeChanged
      };
    }
  }
}

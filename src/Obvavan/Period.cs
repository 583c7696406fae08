/*
 * Holds a time window: an absolute start, a length in whole seconds, and a user sub-window stored
 * as absolute times. Setting the start or the length resets the user window to the whole period.
 * The user setters return -1 for unparsable text or for times outside the period. Getters give
 * absolute times, spans from the start, second counts and text forms, where lengths are written as
 * hours, minutes and seconds with unit labels. As a Component, it owns a Container that is
 * disposed with it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Obvavan
{
  public class Period : Component
  {
    private Container components;
    private DateTime G_Start;
    /// <summary>
    /// Length of the period in seconds, counted from G_Start. It can be negative after a stop
    /// earlier than the start.
    /// </summary>
    private long G_timer;
    private DateTime G_UserStart;
    private DateTime G_UserStop;

    /// <summary>
    /// Copy constructor; InitializeComponent is not called, so components stays null, which
    /// DisposeComponents allows. If op_Assign throws, the base is disposed and the exception
    /// propagates.
    /// </summary>
    public Period(Period p)
    {
      bool constructed = false;
      try
      {
        op_Assign(p);
        constructed = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Registers with the container before creating the owned Container; a failure disposes the
    /// base.
    /// </summary>
    public Period(IContainer container)
    {
      bool constructed = false;
      try
      {
        container.Add(this);
        InitializeComponent();
        constructed = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    public Period()
    {
      bool constructed = false;
      try
      {
        InitializeComponent();
        constructed = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    private void DisposeComponents()
    {
      if (components != null)
        components.Dispose();
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Copies start, length and user window from p and returns this, so calls can be chained.
    /// </summary>
    [SpecialName]
    public Period op_Assign(Period p)
    {
      G_Start = p.AbsStart();
      G_timer = p.IntervalSec();
      G_UserStart = p.UserAbsStart();
      G_UserStop = p.UserAbsStop();
      return this;
    }

    public void Copy(Period p)
    {
      G_Start = p.AbsStart();
      G_timer = p.IntervalSec();
      G_UserStart = p.UserAbsStart();
      G_UserStop = p.UserAbsStop();
    }

    /// <summary>
    /// Fixed start at midnight, zero length, and the user window collapsed onto that start.
    /// </summary>
    private void _SetDefault()
    {
      SetAbsStart(Convert.ToDateTime("2000-01-01 00:00:00"));
      G_timer = 0L;
      G_UserStart = AbsStart();
      G_UserStop = AbsStop();
    }

    private bool ValidDateTime(string value)
    {
      try
      {
        Convert.ToDateTime(value);
      }
      catch (Exception)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// A negative span, as after a stop before the start, is shown with a minus sign.
    /// </summary>
    private string _OnlyTime(TimeSpan ts)
    {
      // Days are dropped: only the time of day of the absolute span is formatted, in the current
      // culture's long time format.
      DateTime time = new DateTime(0) + ts.Duration();
      return (ts < TimeSpan.Zero ? "-" : "") + time.ToLongTimeString();
    }

    private string _OnlyTime(DateTime dt)
    {
      return dt.ToLongTimeString();
    }

    private void _UpdateUserTime()
    {
      G_UserStart = AbsStart();
      G_UserStop = AbsStop();
    }

    /// <summary>
    /// Whole seconds only, with milliseconds dropped. Example: 1 day 2 h 3 min 4 s gives
    /// ((24+2)*60+3)*60+4 = 93784.
    /// </summary>
    private long _TimeSpanToSec(TimeSpan ts)
    {
      return ((ts.Days * 24 + ts.Hours) * 60 + ts.Minutes) * 60 + ts.Seconds;
    }

    public void Clear()
    {
      _SetDefault();
    }

    public void ResetUserTime()
    {
      _UpdateUserTime();
    }

    /// <summary>
    /// Keeps the length and moves the end with the start, and resets the user window.
    /// </summary>
    public int SetAbsStart(DateTime dt)
    {
      G_Start = dt;
      _UpdateUserTime();
      return 0;
    }

    public int SetAbsStart(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      G_Start = Convert.ToDateTime(dt);
      _UpdateUserTime();
      return 0;
    }

    /// <summary>
    /// Stores the stop as seconds from the start, dropping fractions. Example: a start at 10:00:00
    /// and a stop at 10:01:30.5 give 90.
    /// </summary>
    public int SetAbsStop(DateTime dt)
    {
      SetIntervalSec(_TimeSpanToSec(dt - AbsStart()));
      return 0;
    }

    public int SetAbsStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      SetAbsStop(Convert.ToDateTime(dt));
      return 0;
    }

    public string AbsStartStr()
    {
      return G_Start.ToString();
    }

    public DateTime AbsStart()
    {
      return G_Start;
    }

    public void SetIntervalSec(long sec)
    {
      G_timer = sec;
      _UpdateUserTime();
    }

    public long IntervalSec()
    {
      return TimerStopSec();
    }

    public string IntervalSecStr()
    {
      return SecToStrF((int)IntervalSec());
    }

    public long TimerStartSec()
    {
      return 0L;
    }

    public long TimerStopSec()
    {
      return G_timer;
    }

    public string AbsStopStr()
    {
      return G_Start.AddSeconds(G_timer).ToString();
    }

    public DateTime AbsStop()
    {
      return G_Start.AddSeconds(G_timer);
    }

    public string StartStr()
    {
      return "00:00:00";
    }

    public TimeSpan Start()
    {
      return new TimeSpan(0, 0, 0);
    }

    /// <summary>
    /// Stop() always equals the length as a span, so this formats the length with a sign, dropping
    /// whole days.
    /// </summary>
    public string StopStr()
    {
      TimeSpan stop = Stop();
      return (stop < TimeSpan.Zero ? "-" : "") + _OnlyTime(new DateTime(0) + stop.Duration());
    }

    public TimeSpan Stop()
    {
      return G_Start.AddSeconds(G_timer) - G_Start;
    }

    /// <summary>
    /// Checked only against the period bounds, inclusive, and not against the user stop. With a
    /// negative length, no time passes.
    /// </summary>
    public int SetUserAbsStart(DateTime dt)
    {
      if (dt >= AbsStart())
      {
        if (dt <= AbsStop())
        {
          G_UserStart = dt;
          return 0;
        }
      }
      return -1;
    }

    public int SetUserAbsStart(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      return SetUserAbsStart(Convert.ToDateTime(dt));
    }

    public int SetUserAbsStop(DateTime dt)
    {
      if (dt <= AbsStop())
      {
        if (dt >= AbsStart())
        {
          G_UserStop = dt;
          return 0;
        }
      }
      return -1;
    }

    public int SetUserAbsStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      return SetUserAbsStop(Convert.ToDateTime(dt));
    }

    /// <summary>
    /// Only the time of day of dt is used, as an offset from the start. Example: length 3600 and
    /// 00:30:00 give start + 30 min, while 01:00:01 gives 3601 and returns -1.
    /// </summary>
    public int SetUserStart(DateTime dt)
    {
      int offset = (dt.Hour * 60 + dt.Minute) * 60 + dt.Second;
      if (offset > G_timer)
      {
        return -1;
      }
      G_UserStart = G_Start.AddSeconds(offset);
      return 0;
    }

    public int SetUserStart(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      return SetUserStart(Convert.ToDateTime(dt));
    }

    public int SetUserStop(DateTime dt)
    {
      long offset = (dt.Hour * 60 + dt.Minute) * 60 + dt.Second;
      if (offset > G_timer)
      {
        return -1;
      }
      G_UserStop = G_Start.AddSeconds(offset);
      return 0;
    }

    public int SetUserStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      return SetUserStop(Convert.ToDateTime(dt));
    }

    public string UserAbsStartStr()
    {
      return G_UserStart.ToString();
    }

    public DateTime UserAbsStart()
    {
      return G_UserStart;
    }

    public string UserAbsStopStr()
    {
      return G_UserStop.ToString();
    }

    public DateTime UserAbsStop()
    {
      return G_UserStop;
    }

    public string UserStartStr()
    {
      return _OnlyTime(UserStart());
    }

    public TimeSpan UserStart()
    {
      return G_UserStart - G_Start;
    }

    public string UserStopStr()
    {
      return _OnlyTime(UserStop());
    }

    public TimeSpan UserStop()
    {
      return G_UserStop - G_Start;
    }

    public long UserTimerStartSec()
    {
      return _TimeSpanToSec(UserStart());
    }

    public long UserTimerStopSec()
    {
      return _TimeSpanToSec(UserStop());
    }

    /// <summary>
    /// Difference of the whole-second offsets. It is negative if the user start is after the user
    /// stop.
    /// </summary>
    public long UserIntervalSec()
    {
      return UserTimerStopSec() - UserTimerStartSec();
    }

    public string UserIntervalSecStr()
    {
      return SecToStrF((int)UserIntervalSec());
    }

    /// <summary>
    /// Example: 3725 gives 1, 2 and 5. Division truncates toward zero, so -3725 gives -1, -2 and
    /// -5.
    /// </summary>
    public string SecToStrF(int sec)
    {
      long hours = sec / 3600;
      long minutes = (sec - hours * 3600L) / 60L;
      long seconds = sec - (hours * 60L + minutes) * 60L;
      return (hours.ToString() + " ч. " + minutes.ToString() + " мин. " + seconds.ToString() + " с.");
    }

    /// <summary>
    /// Disposes the owned Container, and the finally makes the base dispose run even if that
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}

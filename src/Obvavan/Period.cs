using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Obvavan
{
  /// <summary>
  /// A period is a start time plus a length in whole seconds (G_timer), with a user sub-range that
  /// SetUserAbsStart and SetUserAbsStop keep inside [start, start+length]. Changing the start or
  /// the length resets the sub-range to the full period.
  /// </summary>
  public class Period : Component
  {
    private Container components;
    private DateTime G_Start;
    private long G_timer;
    private DateTime G_UserStart;
    private DateTime G_UserStop;

    /// <summary>
    /// Copies another period's values. If copying throws, the partly built component is disposed.
    /// components stays null here, so no Container is created.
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

    [SpecialName]
    public Period op_Assign(Period p)
    {
      DateTime dT3;
      DateTime dT2 = p.AbsStart();
      G_Start = dT2;
      G_timer = p.IntervalSec();
      dT3 = p.UserAbsStart();
      G_UserStart = dT3;
      dT3 = p.UserAbsStop();
      G_UserStop = dT3;
      return this;
    }

    public void Copy(Period p)
    {
      DateTime dT3;
      DateTime dT2 = p.AbsStart();
      G_Start = dT2;
      G_timer = p.IntervalSec();
      dT3 = p.UserAbsStart();
      G_UserStart = dT3;
      dT3 = p.UserAbsStop();
      G_UserStop = dT3;
    }

    private void _SetDefault()
    {
      DateTime dT2, dT3;
      // Parsing uses the current culture.
      DateTime dT1 = Convert.ToDateTime("2000-01-01 00:00:00");
      SetAbsStart(dT1);
      G_timer = 0L;
      dT2 = AbsStart();
      G_UserStart = dT2;
      dT3 = AbsStop();
      G_UserStop = dT3;
    }

    private bool ValidDateTime(string value)
    {
      try
      {
        DateTime dT1 = Convert.ToDateTime(value);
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
      DateTime dT1;
      dT1 = new DateTime(0);

      dT1 += ts.Duration();
      return (ts < TimeSpan.Zero ? "-" : "") + dT1.ToLongTimeString();
    }

    private string _OnlyTime(DateTime dt)
    {
      return dt.ToLongTimeString();
    }

    private void _UpdateUserTime()
    {
      DateTime dT3;
      DateTime dT2 = AbsStart();
      G_UserStart = dT2;
      dT3 = AbsStop();
      G_UserStop = dT3;
    }

    /// <summary>
    /// Whole seconds only; for example 1 day 2 h 3 min 4 s gives 93784. Milliseconds are dropped,
    /// and int arithmetic overflows past about 24855 days.
    /// </summary>
    private long _TimeSpanToSec(TimeSpan ts)
    {
      int int32_1;
      int num;
      int int32_2 = ts.Days * 24;
      num = (ts.Hours + int32_2) * 60;
      int32_1 = (ts.Minutes + num) * 60;
      return (ts.Seconds + int32_1);
    }

    public void Clear()
    {
      _SetDefault();
    }

    public void ResetUserTime()
    {
      _UpdateUserTime();
    }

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
      DateTime dT1 = Convert.ToDateTime(dt);
      G_Start = dT1;
      _UpdateUserTime();
      return 0;
    }

    /// <summary>
    /// The stop becomes a length from the current start. A stop before the start gives a negative
    /// length.
    /// </summary>
    public int SetAbsStop(DateTime dt)
    {
      long num;
      TimeSpan stop;
      DateTime absStart = AbsStart();
      stop = dt - absStart;
      num = _TimeSpanToSec(stop);
      SetIntervalSec(num);
      return 0;
    }

    public int SetAbsStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      DateTime dT1 = Convert.ToDateTime(dt);
      SetAbsStop(dT1);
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
      // The cast to int truncates lengths larger than int.MaxValue seconds.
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
      DateTime dT1 = G_Start.AddSeconds(G_timer);
      return dT1.ToString();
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
      TimeSpan result;
      result = new TimeSpan(0, 0, 0);
      return result;
    }

    public string StopStr()
    {
      DateTime dT1;
      DateTime dT2;
      DateTime dT3 = new DateTime(0);

      TimeSpan stop = Stop();
      dT1 = dT3 + stop.Duration();
      dT2 = dT1;
      return (stop < TimeSpan.Zero ? "-" : "") + _OnlyTime(dT1);
    }

    public TimeSpan Stop()
    {
      return G_Start.AddSeconds(G_timer) - G_Start;
    }

    public int SetUserAbsStart(DateTime dt)
    {
      DateTime absStop;
      DateTime absStart = AbsStart();
      if (!(dt < absStart))
      {
        absStop = AbsStop();
        if (!(dt > absStop))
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
      DateTime dT1 = Convert.ToDateTime(dt);
      return SetUserAbsStart(dT1);
    }

    /// <summary>
    /// Convert.ToDateTime on a DateTime returns it unchanged.
    /// </summary>
    public int SetUserAbsStop(DateTime dt)
    {
      DateTime absStop;
      DateTime dT2;
      DateTime dT1 = Convert.ToDateTime(dt);
      DateTime dT3 = dT1;
      dT2 = AbsStop();
      if (!(dT1 > dT2))
      {
        absStop = AbsStart();
        if (!(dT1 < absStop))
        {
          G_UserStop = dT3;
          return 0;
        }
      }
      return -1;
    }

    public int SetUserAbsStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      DateTime dT1 = Convert.ToDateTime(dt);
      return SetUserAbsStop(dT1);
    }

    /// <summary>
    /// Only the time of day of dt is used, as an offset from the start, for example 01:30:00 means
    /// start+5400 s. Offsets can never exceed 23:59:59, and the date part is ignored.
    /// </summary>
    public int SetUserStart(DateTime dt)
    {
      int num;
      DateTime dT2;
      int int32_2;
      int num2 = dt.Hour * 60;
      int32_2 = (dt.Minute + num2) * 60;
      num = dt.Second + int32_2;
      if (num > G_timer)
      {
        return -1;
      }
      dT2 = G_Start.AddSeconds(num);
      G_UserStart = dT2;
      return 0;
    }

    public int SetUserStart(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      DateTime dT1 = Convert.ToDateTime(dt);
      return SetUserStart(dT1);
    }

    public int SetUserStop(DateTime dt)
    {
      long num;
      DateTime dT2;
      int int32_1;
      int num2 = dt.Hour * 60;
      int32_1 = (dt.Minute + num2) * 60;
      num = dt.Second + int32_1;
      if (num > G_timer)
      {
        return -1;
      }
      dT2 = G_Start.AddSeconds(num);
      G_UserStop = dT2;
      return 0;
    }

    public int SetUserStop(string dt)
    {
      if (!ValidDateTime(dt))
        return -1;
      DateTime dT1 = Convert.ToDateTime(dt);
      return SetUserStop(dT1);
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
      TimeSpan userStart = UserStart();
      return _OnlyTime(userStart);
    }

    public TimeSpan UserStart()
    {
      return G_UserStart - G_Start;
    }

    public string UserStopStr()
    {
      TimeSpan userStop = UserStop();
      return _OnlyTime(userStop);
    }

    public TimeSpan UserStop()
    {
      return G_UserStop - G_Start;
    }

    public long UserTimerStartSec()
    {
      TimeSpan userStart = UserStart();
      return _TimeSpanToSec(userStart);
    }

    public long UserTimerStopSec()
    {
      TimeSpan userStop = UserStop();
      return _TimeSpanToSec(userStop);
    }

    public long UserIntervalSec()
    {
      return UserTimerStopSec() - UserTimerStartSec();
    }

    public string UserIntervalSecStr()
    {
      return SecToStrF((int)UserIntervalSec());
    }

    public string SecToStrF(int sec)
    {
      long num;
      long num2;
      long num5;
      long num6;
      // Splits seconds into hours, minutes and seconds, for example 3725 gives 1, 2 and 5.
      // Negative input gives negative parts.
      long num3 = sec / 3600;
      num = sec;
      num2 = (num - num3 * 3600L) / 60L;
      num5 = num - (num3 * 60L + num2) * 60L;
      num6 = num2;
      return (num3.ToString() + " ч. " + num6.ToString() + " мин. " + num5.ToString() + " с.");
    }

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

/*
 * Plays a configurable sound file for each named application event at a configured volume. Each
 * sound field holds a file name relative to the constructor's folder. PlaySound reads the value
 * ObjectProperties gives for the requested name, GetPlayer turns it into a loaded SoundPlayer
 * cached by file name, and that player is restarted. Mute and Volume are checked on every play,
 * Settings reads and writes the configuration as one string, and Dispose releases every cached
 * player.
 */
using System;
using System.Collections.Generic;
using System.Media;
using System.Runtime.InteropServices;
using EvlaLia.Misc;
using EvlaLia.Windows.Editors.Attributes;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Common
{
  public class AppSounds : Sounds, IDisposable
  {

    [DllImport("winmm.dll", EntryPoint = "waveOutGetVolume")]
    public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

    [DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
    public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

    [BoolProperty("Mute", "Mute")]
    public bool Mute;

    [IntProperty("Volume", "Sound Volume", true, MinValue = 0, MaxValue = 100)]
    public int Volume = 20;



    [SoundProperty("OrderCreated", "Order Created")]
    public string OrderCreatedSound = "switch2.wav";

    [SoundProperty("OrderFailed", "Order Failed")]
    public string OrderFailedSound = "error2.wav";

    [SoundProperty("OrderFilled", "Order Filled")]
    public string OrderFilledSound = "switch3.wav";

    [SoundProperty("OrderClosed", "Order Closed")]
    public string OrderClosedSound = "pop2.wav";


    [SoundProperty("ObjectSelected", "Object Selected")]
    public string ObjectSelectedSound = "click2.wav";

    [SoundProperty("ObjectCreated", "Object Created")]
    public string ObjectCreatedSound = "click2.wav";

    [SoundProperty("ObjectUpdated", "Object Updated")]
    public string ObjectUpdatedSound = "ding1.wav";

    [SoundProperty("ObjectDeleted", "Object Deleted")]
    public string ObjectDeletedSound = "whoop2.wav";


    [SoundProperty("MarginCall", "Margin Call")]
    public string MarginCallSound = "beep2.wav";


    /// <summary>
    /// These fields have no default, so their events stay silent until set, because PlaySound
    /// returns false for an empty value.
    /// </summary>
    [SoundProperty("MarketOrderCreated", "Market Order Created")]
    public string MarketOrderCreatedSound;

    [SoundProperty("LimitOrderCreated", "Limit Order Created")]
    public string LimitOrderCreatedSound;

    [SoundProperty("OrderClosedWithProfit", "Order Closed with Profit")]
    public string OrderClosedWithProfitSound;

    [SoundProperty("OrderClosedWithLoss", "Order Closed with Loss")]
    public string OrderClosedWithLossSound;

    [SoundProperty("OrderClosedByTakeProfit", "Order Closed by Take Profit")]
    public string OrderClosedByTakeProfitSound;

    [SoundProperty("OrderClosedByStopLoss", "Order Closed by Stop Loss")]
    public string OrderClosedByStopLossSound;

    [SoundProperty("SimulationStarted", "Simulation Started")]
    public string SimulationStartedSound;

    [SoundProperty("SimulationStopped", "Simulation Stopped")]
    public string SimulationStoppedSound;

    [SoundProperty("SimulationStepForward", "Simulation Step Forward")]
    public string SimulationStepForwardSound;

    [SoundProperty("SimulationStepBack", "Simulation Step Back")]
    public string SimulationStepBackSound;


    private readonly string Folder;

    public AppSounds(string folder)
    {
      Folder = folder;
    }

    public string Settings { get => ObjectProperties.Serialize(this); set => ObjectProperties.Deserialize(this, value); }

    private readonly Dictionary<string, SoundPlayer> Players = new Dictionary<string, SoundPlayer>();

    /// <summary>
    /// Null comes back for an empty name, a file missing from Folder, or a file SoundPlayer cannot
    /// load; none of these is cached, so the next call looks again.
    /// </summary>
    private SoundPlayer GetPlayer(string sound)
    {

      if (!sound.HasValue()) return null;

      var player = Players.GetValue(sound, null);
      if (player == null)
      {
        var file = Folder.CombinePath(sound);
        if (!file.FileExists()) return null;
        // A player is stored only after Load succeeds; one that fails is disposed and dropped.
        try
        {
          player = new SoundPlayer(file);
          player.Load();
        }
        catch
        {
          try
          {
            player?.Dispose();
          }
          catch
          {
            return null;
          }
          return null;
        }
        Players[sound] = player;
      }
      return player;
    }

    /// <summary>
    /// Returns true only once playback has started, and false when muted, when the event has no
    /// file, or when no player can be made.
    /// </summary>
    protected override bool PlaySound(string soundName)
    {
      if (Mute) return false;

      // Keeps the device volume matched to Volume before every sound; SystemVolume does the 0..100
      // scaling. Only Windows has the wave output device API; elsewhere the system mixer's volume
      // stays as it is.
      if (Win.IsWindows && SystemVolume != Volume) SystemVolume = Volume;

      var sound = new ObjectProperties(this)[soundName];
      if (!sound.HasValue()) return false;

      var player = GetPlayer(sound);
      if (player == null) return false;

      // Stop first so a player whose sound is still playing starts again from the beginning.
      player.Stop();
      player.Play();

      return true;
    }

    public void Dispose()
    {
      foreach (var player in Players.Values) player.Dispose();
      Players.Clear();
    }

    /// <summary>
    /// The getter reads only the low 16-bit channel and divides by 655 (0xffff / 100 in integer
    /// math), while the setter scales the percent to 0..0xffff and writes it to both channels. For
    /// example, Volume 20 sets 13107 per channel, and 13107 / 655 reads back as 20, so PlaySound
    /// does not set it again next time.
    /// </summary>
    private int SystemVolume
    {
      get
      {
        uint v; // 16 bits left/right channel
        waveOutGetVolume(IntPtr.Zero, out v);
        return (ushort)(v & 0xffff) / (0xffff / 100);
      }
      set
      {
        var v = (int)(0xffff * (value / 100f)); // 0% to 100%
                                                 //with v values between 0x0000 and 0xFFFF
        var s = (uint)((v & 0xffff) | (v << 16));

        waveOutSetVolume(IntPtr.Zero, s);
      }
    }

  }
}

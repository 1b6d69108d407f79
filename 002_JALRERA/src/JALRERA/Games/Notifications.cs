/*
 * Reads notification master rows, either filtered by the current character's ID or reduced to
 * their distinct Days values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class NotificationsRow
  {
    public int ID;
    public int CharacterID;
    public int Days;
    public string Message;
  }

  [Serializable]
  public class Notifications
  {
    public static List<NotificationsRow> Master()
    {
      return Database.Instance.MasterData.Notifications;
    }

    public static List<NotificationsRow> FindAllWithCurrentCharacter()
    {
      // CurrentRow is called again for each row tested.
      return Master().FindAll(row => row.CharacterID == Characters.CurrentRow().ID);
    }

    public static List<int> Days()
    {
      // Distinct keeps the days in the order they first appear in the master list.
      return Master().Select(row => row.Days).Distinct().ToList();
    }
  }
}

/*
 * Ordered list of FIMessageInfo entries with a read position that Next advances. Add appends
 * without moving that position, Reset rewinds it only, and Clear empties the list and rewinds. The
 * location accessors return defaults past the end, while GetAt and RemoveAt index the list
 * directly.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator
{
  using System.Collections.Generic;

  [ Serializable ]
  public class FIMessageChain : IASMNMessages
  {
    public FIMessageChain()
    {
      messages = new List<FIMessageInfo>();
      current = 0;
    }

    public void  Clear()
    {
      messages.Clear();
      current = 0;
    }

    public int  Count 
    {
      get { return messages.Count; }
    }

    public void  Add(FIMessageSeverity severity, string text)
    {
      FIMessageInfo m = new FIMessageInfo(severity, text);
      messages.Add(m);
    }

    public void  Add(FIMessageSeverity severity, int system, int number, string text)
    {
      FIMessageInfo m = new FIMessageInfo(severity, text, system, number);
      messages.Add(m);
    }

		public FIMessageInfo  GetAt(int location)
    {
      return messages[location];
    }
    
    public void  RemoveAt(int location)
    {
      // The read position is not adjusted. With current at 2, removing location 0 makes the next
      // Next return what was at location 3.
      messages.RemoveAt(location);
    }

    public void  Reset()
    {
      current = 0;
    }

    /// <summary>
    /// Returns FI_MSG_NULL when location is at or beyond Count, e.g. location 2 with two messages.
    /// A negative location passes the check and reaches GetAt.
    /// </summary>
    public FIMessageSeverity  Severity(int location)
    {
      if (messages.Count > location)
	return GetAt(location).Severity;
      return FIMessageSeverity.FI_MSG_NULL;
    }

    public int  Number(int location)
    {
      if (messages.Count > location)
	return GetAt(location).Number;
      return 0;
    }

    public int  System(int location)
    {
      if (messages.Count > location)
	return GetAt(location).System;
      return 0;
    }

    /// <summary>
    /// Returns false with a null message once every message has been read, until Reset or Clear.
    /// </summary>
    public bool  Next(out string message)
    {
      if (current >= messages.Count)
      {
	message = null;
	return false;
      }
      else
      {
	message = GetAt(this.current).Text;
	this.current++;
      }
      return true;
    }

    public string  Text (int location)
    {
      if (messages.Count > location)
	return GetAt(location).Text;
      return null;
    }

    private List<FIMessageInfo>  messages;
    private int  current;
  }
}

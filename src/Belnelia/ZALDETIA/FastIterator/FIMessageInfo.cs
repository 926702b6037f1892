using System;

namespace Belnelia.ZALDETIA.FastIterator
{
  /// <summary>
  /// A class encapsulating error states.
  /// </summary>
  [ Serializable ]
  public class FIMessageInfo
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public FIMessageInfo()
    {
      // A default message has FI_MSG_NULL severity and empty text rather than null text.
      severity = FIMessageSeverity.FI_MSG_NULL;
      info = "";
      // -1 marks system and number as unset; only the four-argument constructor gives them other
      // values.
      system = -1;
      number = -1;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="severity">Severity of the message</param>
    /// <param name="text">Text of the message</param>
    public FIMessageInfo(FIMessageSeverity severity, string text)
    {
      this.severity = severity;
      info = text;
      system = -1;
      number = -1;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="severity">Severity of the message</param>
    /// <param name="text">Text of the message</param>
    public FIMessageInfo(FIMessageSeverity severity, string text, int system, int number)
    {
      this.severity = severity;
      info = text;
      this.system = system;
      this.number = number;
    }

    /// <summary>
    /// Gets the severity of the message
    /// </summary>
    public FIMessageSeverity Severity { get { return severity; } }

    /// <summary>
    /// Gets the text of the message
    /// </summary>
    public string Text { get { return info; } }

    /// <summary>
    /// These return -1 unless the four-argument constructor was used, so callers should treat -1 as
    /// no code.
    /// </summary>
    public int System { get { return system; } }
    public int Number { get { return number; } }
  
    private FIMessageSeverity severity;
    private string info;
    private int system;
    private int number;
  }
}

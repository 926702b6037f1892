/*
 * Abstract path segment with a next Child, a literal flag, and a name that can also be resolved
 * against an FIIterator into an FIAttribute.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator
{
  public abstract class FIPath
  {
    public FIPath() { }
    public abstract FIPath Child { get; }
    public abstract string Name();
    public abstract FIAttribute Name(FIIterator environment, ref FIAttribute value);
    public abstract string String { get; set; }
    public abstract bool isLiteral {get;}
  }
}

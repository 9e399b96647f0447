/*
 * Hands out sequential ids per object, compared by reference, so repeated calls for the same
 * instance return the same id.
 */
using System.Collections.Generic;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer
{
  public class IdentifierGenerator
  {
    private Dictionary<object, long> Identifiers = new Dictionary<object, long>(EqualityComparer);

    private long LastID = 0;
    
    public long Generate(object obj)
    {
      if (Identifiers.ContainsKey(obj))
      {
        return Identifiers[obj];
      }

      // Pre-increment makes the first id 1; three distinct objects get 1, 2 and 3.
      return Identifiers[obj] = ++LastID;
    }

    private static IEqualityComparer<object> EqualityComparer = new ReferenceEqualityComparer();
  }

  public class ReferenceEqualityComparer : IEqualityComparer<object>
  {
    public new bool Equals(object x, object y)
    {
      return x == y;  // Vergleich der Referenzen
    }

    public int GetHashCode(object obj)
    {
      return obj.GetHashCode();
    }
  }
}

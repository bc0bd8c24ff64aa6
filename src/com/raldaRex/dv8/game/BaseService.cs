using UnityEngine;
using com.raldaRex.dv8;
using DBG=UnityEngine.DBG;

namespace com.raldaRex.dv8.game {
/// <summary>
/// Base class for client services. IsActive returns true unless a subclass overrides it.
/// </summary>
public class BaseService {

  /// Constructor
  public BaseService() {}

  /// Is true if the service is running and available for use
  public virtual bool IsActive() { return true; }
}

} // namespace

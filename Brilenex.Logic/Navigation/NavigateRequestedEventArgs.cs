/*
 * Event arguments that carry the Type a navigation request names.
 */
using System;

namespace Brilenex.Logic.Navigation
{
  public class NavigateRequestedEventArgs : EventArgs
  {
    public Type Type { get; }

    public NavigateRequestedEventArgs(Type type)
    {
      Type = type;
    }
  }
}

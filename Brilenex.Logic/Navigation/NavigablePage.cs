/*
 * WPF page base that stores the data passed on forward or back navigation in the ExtraData
 * dependency property, then passes the same call to its DataContext when that implements
 * INavigableViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brilenex.Logic.Navigation
{
  public class NavigablePage : Page
  {
    public static DependencyProperty ExtraDataProperty =
      DependencyProperty.Register("ExtraData", typeof(object), typeof(NavigablePage));

    public object ExtraData
    {
      get => GetValue(ExtraDataProperty);
      set => SetValue(ExtraDataProperty, value);
    }

    public virtual void OnNavigated(object extraData)
    {
      ExtraData = extraData;

      // A DataContext of any other type is skipped without error, because the as-cast yields null.
      if (DataContext != null)
      {
        (DataContext as INavigableViewModel)?.OnNavigated(extraData);
      }
    }

    public virtual void OnNavigatedBack(object extraData)
    {
      ExtraData = extraData;

      if (DataContext != null)
      {
        (DataContext as INavigableViewModel)?.OnNavigatedBack(extraData);
      }
    }
  }
}

/*
 * Declares the one operation a track list view must offer: refreshing every track item's subitems.
 */
using System.Windows.Forms;

namespace Selraren.Windows.Forms.ThbgmPlayer
{
  internal interface ITrackListView {
    void UpdateAllTracksItemSubItems();
  }
}

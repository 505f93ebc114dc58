/*
 * A drop-down list of ProductInfo items, showing each item by its Title.
 */
using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer
{
  public class ProductInfoDropDownList : FormattingDropDownList<ProductInfo> {
    public ProductInfoDropDownList()
    {
      this.StringFormatter = ((ProductInfo productInfo) => productInfo.Title);
    }
  }
}

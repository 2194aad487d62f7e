/*
 * Shows a product type's exclusive image for the quiz side last chosen for it. Pressing download
 * passes the variant fetched with the flag set to the picture service. Initialize must run before
 * the download button is pressed, because that handler reads the type and side Initialize stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Trigger;
using Trigger.Service;

namespace Trigger {
  public class ExclusivePanel : MonoBehaviour  {

    [SerializeField]
    private Image _image;

    private ProductType _type;
    private QuizService.Side _side;

    public ExclusivePanel() {

    }

    public void Initialize(ProductType type) {
      // LIGHT is checked before DARK, and NEUTRAL is used when neither was the last side chosen.
      QuizService.Side side = QuizService.Side.NEUTRAL;

      if (ProductData.IsLastSideChosenForSection(type, QuizService.Side.LIGHT)) {
        side = QuizService.Side.LIGHT;
      }
      else if (ProductData.IsLastSideChosenForSection(type, QuizService.Side.DARK)) {
        side = QuizService.Side.DARK;
      }

      Initialize(type, side);

      // This runs after the overload, so the event name is built from the sprite it just assigned.
      SceneLauncher.CyteraEvent("Exclusive_Unlock", side.ToString() + "_" + ProductData.GetExclusiveImageName(_image.sprite.name));

    }

    public void Initialize(ProductType type, QuizService.Side side) {
      _type = type;
      _side = side;
      _image.sprite = ProductData.GetExclusiveSprite(type, side, false);
    }

    public void ButtonEvent_DownloadPressed() {
      Service<ExploreTheForcePictureService>.I.MediaSprieAsset = ProductData.GetExclusiveSprite(_type, _side, true );
    }
  }
}

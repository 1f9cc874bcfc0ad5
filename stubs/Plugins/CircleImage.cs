// Stand-in for CircleImage (a UI plugin's round-clipped Image): an Image; the round clipping is drawing only.
using UnityEngine.UI;

public class CircleImage : Image
{
}

// Stand-in for the TexturePacker runtime components: the base classes of the game's TP*Ex components, with no behaviour.
using UnityEngine;

public class TPHelper : MonoBehaviour
{
}

public class TPMeshTexture : MonoBehaviour
{
}

public class TPMeshAnimation : MonoBehaviour
{
}

public class TPMeshSpriteAnimation : MonoBehaviour
{
}

public class TPSkinnedMeshTexture : MonoBehaviour
{
}

public class TPSprite : MonoBehaviour
{
}

public class TPSpriteAnimation : MonoBehaviour
{
}

public class TPSpriteTexture : MonoBehaviour
{
}

public class TPStaticSprite : MonoBehaviour
{
}

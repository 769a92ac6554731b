// The host's part: the ingame scene (build index 2) and the stages' prefabs.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildIngame()
        {
        }

        public static string ShowField() => "";
    }

    public static partial class Prefabs
    {
        public static StageGridItem[] Stages(Transform holder) => new StageGridItem[0];
    }
}

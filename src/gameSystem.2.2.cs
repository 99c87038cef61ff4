using UnityEngine;

public partial class gameSystem
{
}

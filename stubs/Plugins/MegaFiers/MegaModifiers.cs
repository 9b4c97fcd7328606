// Replacement for MegaFiers' MegaModifiers (the mesh deformation package's modifier stack), named by
// src/MegaTypes.cs. No mesh is deformed.
using UnityEngine;

public class MegaModifiers : MonoBehaviour
{
}

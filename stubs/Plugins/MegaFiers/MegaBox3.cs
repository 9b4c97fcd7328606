// Replacement for MegaFiers' MegaBox3 (a bounding box), named by src/MegaTypes.cs.
public class MegaBox3
{
}

// Replacement for MegaFiers' MegaMorph, which blends a mesh towards morph targets, one channel each.
// The targets are art the repository does not hold, so the morph has no channels to list or set.
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
	public int NumChannels()
	{
		return 0;
	}

	public string[] GetChannelNames()
	{
		return new string[0];
	}

	public void SetPercent(int channel, float percent)
	{
	}
}

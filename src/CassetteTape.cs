/*
 * Empty component whose presence marks a held object as a tape for CassettePlayer.
 */
using UnityEngine;

public class CassetteTape : MonoBehaviour { }

using UnityEngine;

//a car's stamp; nothing calls a member of it yet
public class Stamp : MonoBehaviour {
}

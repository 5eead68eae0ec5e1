//a car's task; nothing calls a member of it yet
[System.Serializable]
public class Task {
}

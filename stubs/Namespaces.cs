// Stand-in for Unity's UnityEngine.Audio namespace: src/ imports it but calls nothing in it.
namespace UnityEngine.Audio { class AudioNamespace {} }

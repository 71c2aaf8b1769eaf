// Stands in for UnityEngine.Rigidbody: it keeps its sleep state; forces wake it, nothing moves it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        bool m_Sleeping;

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            m_Sleeping = false;
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            m_Sleeping = false;
        }

        public void Sleep()
        {
            m_Sleeping = true;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }
    }
}

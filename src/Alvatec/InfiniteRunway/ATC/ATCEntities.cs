/*
 * Defines one ATCEntity subclass per controller position; each constructor only stamps the
 * matching ATCEntityType, and each ToString returns just the Name. Tower, Ground, Approach,
 * Departure and Center answer GetCurrentMessages by asking ATCMessageManager.Instance for messages
 * based on the receiver, themselves and the last message they received, then copying the result
 * into an array. ATIS always answers with no messages, and Unicom keeps the inherited behaviour.
 */
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    public class UnicomEntity : ATCEntity
    {
        public UnicomEntity()
            : base()
        {

            // Type is set after the base constructors have run, so this value replaces anything
            // they set.
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Unicom;
        }

        public override string ToString()
        {
            // With a null Name, string.Format writes an empty string, so the result is empty
            // rather than null.
            return string.Format("{0}", Name);
        }
    }

    public class ATISEntity : ATCEntity
    {
        public ATISEntity()
            : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.ATIS;
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            // Returns an empty array rather than null, so callers can enumerate the result without
            // a null check.
            return new MessageBase[0];
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }

    public class TowerEntity : ATCEntity
    {
        public TowerEntity()
            : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Tower;
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            // The entity is passed as both middle arguments, and ToArray gives the caller a new
            // array rather than the manager's own sequence.
            return ATCMessageManager.Instance.GetATCMessages(receiver, this, this, LastReceivedMessage).ToArray();
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }

    public class GroundEntity : ATCEntity
    {
        public GroundEntity()
            : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Ground;
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            return ATCMessageManager.Instance.GetATCMessages(receiver, this, this, LastReceivedMessage).ToArray();
        }
    }

    public class ApproachEntity : ATCEntity
    {
        public ApproachEntity() : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Approach;
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            return ATCMessageManager.Instance.GetATCMessages(receiver, this, this, LastReceivedMessage).ToArray();
        }
    }

    public class DepartureEntity : ATCEntity
    {
        public DepartureEntity() : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Departure;
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            return ATCMessageManager.Instance.GetATCMessages(receiver, this, this, LastReceivedMessage).ToArray();
        }
    }

    public class CenterEntity : ATCEntity
    {
        public CenterEntity() : base()
        {
            Type = Alvatec.InfiniteRunway.ATC.ATCEntityType.Center;
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }

        public override MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            return ATCMessageManager.Instance.GetATCMessages(receiver, this, this, LastReceivedMessage).ToArray();
        }
    }
}

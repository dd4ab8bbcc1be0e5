// Stand-in for SharePoint 2010 (Microsoft.SharePoint): users, groups, roles and role inheritance, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPRoleType { None, Guest, Reader, Contributor, WebDesigner, Administrator, Editor }

    [Flags]
    public enum SPBasePermissions : ulong { ManagePermissions = 0x2000000 }

    public abstract class SPPrincipal
    {
        internal SPPrincipal(int id, string name) { ID = id; Name = name; }
        public int ID { get; private set; }
        public string Name { get; set; }
        public virtual string LoginName { get { return Name; } }
    }

    public class SPUser : SPPrincipal
    {
        private readonly string login;

        internal SPUser(int id, string login, string name) : base(id, name)
        {
            this.login = login;
            UserToken = new SPUserToken();
            Alerts = new SPAlertCollection(this);
        }

        public override string LoginName { get { return login; } }
        public SPUserToken UserToken { get; private set; }
        public SPAlertCollection Alerts { get; private set; }
    }

    public class SPGroup : SPPrincipal
    {
        internal SPGroup(int id, string name) : base(id, name)
        {
            Users = new SPUserCollection();
        }

        public SPUserCollection Users { get; private set; }

        public void AddUser(SPUser user)
        {
            if (!Users.Cast<SPUser>().Contains(user)) Users.Add(user);
        }
    }

    /// <summary>A user as the owner of a group.</summary>
    public class SPMember
    {
        private SPMember() { }
        /// <summary>
        /// Here SPMember is a separate class, and the conversion gives a new empty instance, so the
        /// user's identity is not kept; in SharePoint, SPPrincipal, and so SPUser, derives from
        /// SPMember.
        /// </summary>
        public static implicit operator SPMember(SPUser user) { return user == null ? null : new SPMember(); }
    }

    public class SPUserCollection : IEnumerable
    {
        private readonly List<SPUser> users = new List<SPUser>();

        internal void Add(SPUser user) { users.Add(user); }

        public SPUser GetByID(int id)
        {
            SPUser user = users.FirstOrDefault(u => u.ID == id);
            if (user == null) throw new SPException("User cannot be found.", SPException.NotFound);
            return user;
        }

        public IEnumerator GetEnumerator() { return users.GetEnumerator(); }
    }

    public class SPGroupCollection : IEnumerable
    {
        private readonly List<SPGroup> groups;
        private readonly SPSite site;

        internal SPGroupCollection() { groups = new List<SPGroup>(); }
        internal SPGroupCollection(SPSite site) : this() { this.site = site; }
        internal SPGroupCollection(IEnumerable<SPGroup> selection) { groups = selection.ToList(); }

        public int Count { get { return groups.Count; } }

        public SPGroup this[string name]
        {
            get
            {
                SPGroup group = groups.FirstOrDefault(g => g.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (group == null) throw new SPException("Group cannot be found.", SPException.NotFound);
                return group;
            }
        }

        public SPGroupCollection GetCollection(string[] names)
        {
            return new SPGroupCollection(groups.Where(g => names.Contains(g.Name, StringComparer.OrdinalIgnoreCase)));
        }

        public SPGroupCollection GetCollection(int[] ids)
        {
            return new SPGroupCollection(groups.Where(g => ids.Contains(g.ID)));
        }

        /// <summary>
        /// Owner and description are ignored in this stub, so the new group has neither, while
        /// SharePoint stores both.
        /// </summary>
        public void Add(string name, SPMember owner, SPUser defaultUser, string description)
        {
            if (groups.Any(g => g.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("The specified name is already in use.");
            SPGroup group = new SPGroup(site.NextPrincipalId(), name);
            if (defaultUser != null) group.AddUser(defaultUser);
            groups.Add(group);
        }

        public IEnumerator GetEnumerator() { return groups.GetEnumerator(); }
    }

    public class SPRoleDefinition
    {
        internal SPRoleDefinition(SPRoleType type)
        {
            Type = type;
            Name = type == SPRoleType.Administrator ? "Full Control" : type == SPRoleType.WebDesigner ? "Design" : type == SPRoleType.Contributor ? "Contribute" : "Read";
        }

        public string Name { get; set; }
        public SPRoleType Type { get; private set; }
    }

    public class SPRoleDefinitionCollection
    {
        private readonly List<SPRoleDefinition> definitions = new List<SPRoleDefinition>();
        internal void Add(SPRoleDefinition definition) { definitions.Add(definition); }

        public SPRoleDefinition GetByType(SPRoleType roleType)
        {
            SPRoleDefinition definition = definitions.FirstOrDefault(d => d.Type == roleType);
            if (definition == null) throw new SPException("Cannot find the role definition of type " + roleType + ".");
            return definition;
        }
    }

    public class SPRoleDefinitionBindingCollection : IEnumerable
    {
        private readonly List<SPRoleDefinition> bindings = new List<SPRoleDefinition>();
        public void Add(SPRoleDefinition roleDefinition) { if (!bindings.Contains(roleDefinition)) bindings.Add(roleDefinition); }
        public IEnumerator GetEnumerator() { return bindings.GetEnumerator(); }
    }

    public class SPRoleAssignment
    {
        public SPRoleAssignment(SPPrincipal principal)
        {
            Member = principal;
            RoleDefinitionBindings = new SPRoleDefinitionBindingCollection();
        }

        public SPPrincipal Member { get; private set; }
        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get; private set; }

        internal SPRoleAssignment Copy()
        {
            SPRoleAssignment copy = new SPRoleAssignment(Member);
            foreach (SPRoleDefinition definition in RoleDefinitionBindings) copy.RoleDefinitionBindings.Add(definition);
            return copy;
        }
    }

    public class SPRoleAssignmentCollection : IEnumerable
    {
        private readonly SPSecurableObject owner;
        internal readonly List<SPRoleAssignment> assignments;

        internal SPRoleAssignmentCollection(SPSecurableObject owner, List<SPRoleAssignment> assignments)
        {
            this.owner = owner;
            this.assignments = assignments;
        }

        public int Count { get { return assignments.Count; } }

        public void Add(SPRoleAssignment roleAssignment)
        {
            if (!owner.HasUniqueRoleAssignments)
                throw new SPException("This operation is not allowed on an object that inherits permissions.");
            SPRoleAssignment existing = assignments.FirstOrDefault(a => a.Member == roleAssignment.Member);
            if (existing == null) assignments.Add(roleAssignment);
            else foreach (SPRoleDefinition definition in roleAssignment.RoleDefinitionBindings) existing.RoleDefinitionBindings.Add(definition);
        }

        public SPRoleAssignment GetAssignmentByPrincipal(SPPrincipal principal)
        {
            SPRoleAssignment assignment = assignments.FirstOrDefault(a => a.Member == principal);
            if (assignment == null) throw new ArgumentException("Can not find the principal with id: " + principal.ID);
            return assignment;
        }

        public IEnumerator GetEnumerator() { return assignments.GetEnumerator(); }
    }

    /// <summary>A web, list or item: inherits its parent's role assignments until it breaks inheritance.</summary>
    public abstract class SPSecurableObject
    {
        private SPRoleAssignmentCollection own;

        internal abstract SPSecurableObject ParentSecurable { get; }

        public bool HasUniqueRoleAssignments { get { return own != null; } }

        public SPRoleAssignmentCollection RoleAssignments
        {
            get { return own ?? new SPRoleAssignmentCollection(this, ParentSecurable.RoleAssignments.assignments); }
        }

        public void BreakRoleInheritance(bool copyRoleAssignments)
        {
            BreakRoleInheritance(copyRoleAssignments, true);
        }

        /// <summary>
        /// clearSubscopes is ignored here: child webs, lists or items that already have their own
        /// assignments keep them, whereas SharePoint, given true, makes them inherit from this
        /// object again.
        /// </summary>
        public void BreakRoleInheritance(bool copyRoleAssignments, bool clearSubscopes)
        {
            if (own != null) return;
            SPRoleAssignmentCollection assignments = new SPRoleAssignmentCollection(this, new List<SPRoleAssignment>());
            if (copyRoleAssignments && ParentSecurable != null)
                assignments.assignments.AddRange(ParentSecurable.RoleAssignments.assignments.Select(a => a.Copy()));
            own = assignments;
        }

        public void ResetRoleInheritance()
        {
            if (ParentSecurable != null) own = null;
        }
    }

    public enum SPEventType { Add, Modify, Delete, Discussion, All }
    public enum SPAlertFrequency { Immediate, Daily, Weekly }

    public class SPAlert
    {
        internal SPAlert(SPList list)
        {
            ID = Guid.NewGuid();
            List = list;
        }

        public Guid ID { get; private set; }
        public SPList List { get; private set; }

        /// <summary>
        /// An empty body in this stub: the alert is already kept by Add, and no mail is sent
        /// whatever sendEMail says, unlike SharePoint, which saves the alert and can send a
        /// confirmation mail.
        /// </summary>
        public void Update(bool sendEMail) { }
    }

    public class SPAlertCollection
    {
        private readonly List<SPAlert> alerts = new List<SPAlert>();
        internal SPAlertCollection(SPUser user) { }

        public SPAlert this[Guid idAlert] { get { return alerts.First(a => a.ID == idAlert); } }

        /// <summary>
        /// eventType and alertFrequency are dropped, so the stored alert keeps only its list,
        /// unlike SharePoint's alert, which records both.
        /// </summary>
        public Guid Add(SPList list, SPEventType eventType, SPAlertFrequency alertFrequency)
        {
            SPAlert alert = new SPAlert(list);
            alerts.Add(alert);
            return alert.ID;
        }
    }
}

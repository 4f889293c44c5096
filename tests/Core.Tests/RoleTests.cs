/*
 * Tests roles, the links between roles and users, and the read-only users, over three users
 * inserted straight into SystemUser with IDs 101 to 103. Both tables are emptied before and after
 * each test. Each test therefore starts from the same three users and no roles.
 */
using System;
using System.Linq;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>Roles, their users and the users, over three users of the directory.</summary>
	[Collection("Database")]
	public class RoleTests : IDisposable
	{
		public RoleTests()
		{
			// Clears both tables so that each test starts from only the users inserted below.
			Dispose();
			foreach (object[] user in new[] { new object[] { 101, "Ann Archer" }, new object[] { 102, "Ben Baker" }, new object[] { 103, "Cy Cole" } })
				Db.Scalar("INSERT INTO SystemUser VALUES (@p0, @p1, 'u@localhost', '', '', 'Staff', '', '', '', '', '', '', '', @p1, 0, RANDOM_BYTES(8))",
					user[0], user[1]);
		}

		public void Dispose()
		{
			Db.Scalar("DELETE FROM SystemRole");
			Db.Scalar("DELETE FROM SystemUser");
		}

		static SystemRole Role(string name)
		{
			SystemRole role = SystemRole.NewObject();
			role.Name = name;
			role.Active = true;
			return role.Save();
		}

		[Fact]
		public void RoleUsersAreAddedListedByRoleAndByUserAndRemoved()
		{
			SystemRole admins = Role("Administrators");
			SystemRole readers = Role("Readers");
			Assert.True(admins.SystemRoleID > 0);
			new SystemRoleUser(admins.SystemRoleID, 101).Save();
			new SystemRoleUser(readers.SystemRoleID, 101).Save();
			// That makes three links in all: user 101 in both roles and user 102 in Readers only.
			new SystemRoleUser(readers.SystemRoleID, 102).Save();

			Assert.Equal(new[] { 101, 102 }, SystemRoleUsers.GetList(readers.SystemRoleID).Select(u => u.GlobalStaffID).ToArray());
			// With the flag set, the ID is taken as a user's, so this counts the two roles of user
			// 101.
			Assert.Equal(2, SystemRoleUsers.GetList(101, true).Count);
			Assert.Equal(3, SystemRoleUsers.GetList().Count);
			Assert.Equal(new[] { "Ann Archer", "Ben Baker" }, SystemRole.GetObject(readers.SystemRoleID).SystemUsers.Select(u => u.FullName).ToArray());
			Assert.Equal(new[] { "Administrators", "Readers" }, SystemUserReadOnly.GetObject(101).SystemRoles.Select(r => r.Name).ToArray());
			Assert.Equal(new[] { "Administrators", "Readers" }, SystemRoles.GetList(101).Select(r => r.Name).ToArray());

			// Deletes user 101 from Readers directly. The list fetched next then holds only user
			// 102, which RemoveAt(0) removes.
			SystemRoleUser.DeleteObject(readers.SystemRoleID, 101);
			SystemRoleUsers list = SystemRoleUsers.GetList(readers.SystemRoleID);
			list.RemoveAt(0);
			list.Save();
			Assert.Empty(SystemRoleUsers.GetList(readers.SystemRoleID));
			// Only the Administrators link of user 101 remains.
			Assert.Single(SystemRoleUsers.GetList());

			SystemRoles roles = SystemRoles.GetList();
			roles.Remove(roles.Single(r => r.Name == "Readers"));
			roles.Save();
			Assert.Equal(new[] { "Administrators" }, SystemRoles.GetList().Select(r => r.Name).ToArray());
		}

		[Fact]
		public void UsersAreReadOneByPageAndByRole()
		{
			SystemRole readers = Role("Readers");
			new SystemRoleUser(readers.SystemRoleID, 103).Save();

			Assert.Equal("Ben Baker", SystemUserReadOnly.GetObject(102).FullName);
			// With two users per page, the second page holds only the third user, while the total
			// still counts all 3.
			SystemUserReadOnlyCollection page = SystemUserReadOnlyCollection.GetList(2, 2);
			Assert.Equal("Cy Cole", page.Single().FullName);
			Assert.Equal(3, page.TotalNumberOfRecords);
			Assert.Equal(3, SystemUserReadOnlyCollection.GetList().Count);
			// Only user 103 was put in Readers.
			Assert.Equal("Cy Cole", SystemUserReadOnlyCollection.GetList(readers.SystemRoleID).Single().FullName);
		}
	}
}

/*
 * Reads every user record through a new Engine into a queue. Profile and site information are not
 * attached here; they load lazily when first accessed.
 */
using System.Collections.Generic;
using System.Collections;
using PelmeTro.SPP.SharePoint.Integration;


namespace PelmeTro.SPP.Data
{
    public class Users : Queue<User>
    {
        public static Users getAll()
        {
            Engine oEngine = Engine.Create();

            Users res = new Users();
            User[] usrs = oEngine.readAllRecords<User>();
            foreach (User usr in usrs)
            {
                res.Enqueue(usr);
            }
            return res;
        }
    }
}

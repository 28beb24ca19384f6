/*
 * Loads every password-question record through a new Engine into a queue, keeping the order in
 * which readAllRecords returns them.
 */
using System.Collections.Generic;
using System.Collections;
using PelmeTro.SPP.SharePoint.Integration;


namespace PelmeTro.SPP.Data
{
    public class PWDQuestions : Queue<PWDQuestion>
    {
        public static PWDQuestions getAll()
        {
            PWDQuestions pwds = new PWDQuestions();
            Engine oEngine = Engine.Create();
            PWDQuestion[] objs = oEngine.readAllRecords<PWDQuestion>();
            foreach (PWDQuestion pwd in objs)
            {
                pwds.Enqueue(pwd);
            }
            return pwds;
        }
    }
}

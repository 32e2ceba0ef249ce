/*
 * Requests the term variant of the event stage grade list and reuses the week class's Done, so the
 * reply lands in the same static SCAPI_EventStageLevelListWeek.Data.
 */
using UnityEngine;
using MiniJSON;
using LitJson;

public class SCAPI_EventStageLevelListTerm : SCAPI_EventStageLevelListWeek {

    public override void Open() {

        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet("/game/eventstage/list/get/grade/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam );

        SCAPI_EventStageLevelListWeek.Data.RESULT = 0;
    }
}

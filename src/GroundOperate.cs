/*
 * Implements the interactive editing tool for floor polygons ("Ground" objects) in a scene, driven
 * by the state held in m_opstate. mousedown either adds vertices while drawing or, when idle,
 * hit-tests a floor and picks a vertex, body or label drag mode. mousemove then snaps, moves or
 * drags according to that state, and mouseup or Finish_Create return it to G_CREAT_NO. A separate
 * drop path (New_DropObject, then a mouse-up) loads an image onto a temporary ground and copies it
 * to the floor found under the drop point. Dimension text boxes and key handlers let the user type
 * exact edge lengths while drawing or editing a vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScenseBase;

namespace ElteRel
{
    class GroundOperate : BaseOperate
    {
        /// <summary>
        /// The ground being drawn, dropped or edited. It is shared by every handler and cleared
        /// once an operation completes.
        /// </summary>
        Ground m_curGround = null;
        /// <summary>
        /// The current mode. Each mouse and key handler branches on it, so it must be set before
        /// the event that depends on it arrives.
        /// </summary>
        GroundOp m_opstate = GroundOp.G_CREAT_NO;
        List<PointH> m_GroundPoints = new List<PointH>();

        /// <summary>
        /// The last mouse position seen by a drag. Drag handlers subtract it from the new position
        /// and then overwrite it, so each move applies only the step since the previous event.
        /// </summary>
        PointH YYF_Mouse_DownPoint = new PointH();
        /// <summary>
        /// The vertex under edit in G_Move_Point. UpPoint replaces it with the moved position so
        /// that later lookups find the vertex by its new value.
        /// </summary>
        PointH YYF_Cur_Point = new PointH();
        /// <summary>
        /// Position of YYF_Cur_Point within the ground's Points. It is passed to Ground.UpPoint
        /// along with the point.
        /// </summary>
        int YYF_Cur_Point_Index = -1;

        System.Windows.Forms.ToolStripMenuItem m_CtrGroundCreate = null;
        System.Windows.Forms.ToolStripMenuItem m_CtrGroundEnd = null;
        System.Windows.Forms.ToolStripMenuItem m_CtrGroundDelete = null;
        System.Windows.Forms.ToolStripMenuItem m_CtrGroundCaption = null;
        System.Windows.Forms.ToolStripMenuItem m_CtrtoolStripSeparator1 = null;


        public GroundOperate()
            : base(null, "GroundOperate")
        {

        }

        public GroundOperate(Scene sc)
            : base(sc, "GroundOperate")
        {

        }


        void GroundDelete_Click(object sender, System.EventArgs e)
        {
            m_scene.delSelectObject(false);
        }

        public override void New_DeleteObj()
        {
            m_scene.delSelectObject(false);
        }

        /// <summary>
        /// Starts a new polygon. The next left click enters G_CREAT_FIRST, and a fresh point list
        /// is created so no vertices carry over from the previous drawing.
        /// </summary>
        private void CreateGround()
        {
            m_opstate = GroundOp.G_CREAT_FIRST;
            m_GroundPoints = new List<PointH>();
            m_curGround = (Ground)instanceobject();
            // Y_isAdd stays true while drawing; Finish_Create sets it back to false.
            m_curGround.Y_isAdd = true;
            m_curGround.isRoomGround = false;
            m_curGround.m_textlineOne = new CYNENORTextLine.TextLine(m_scene, "textline");
            // Clearing the temporary objects first leaves only the new ground and its text line
            // registered as temporaries.
            m_scene.ResetTempObject();
            m_scene.AddTempObject(m_curGround);
            m_scene.AddTempObject(m_curGround.m_textlineOne);
        }

        public override void ActCommand(string strcommand)
        {
            if (strcommand == "GroundCreate")
            {
                CreateGround();
            }
        }

        void GroundCreate_Click(object sender, System.EventArgs e)
        {
            CreateGround();
        }

        void GroundCaption_Click(object sender, System.EventArgs e)
        {
            if (m_curGround != null)
            {
                m_curGround.onProperty();
            }
        }

        void GroundCreateEnd_Click(object sender, System.EventArgs e)
        {
            Finish_Create();
        }

        /// <summary>
        /// Ends drawing, but only in the two creation states, so a right click or Escape in any
        /// other state has no effect here.
        /// </summary>
        void Finish_Create()
        {
            if (m_opstate == GroundOp.G_CREAT_NEXT || m_opstate == GroundOp.G_CREAT_FIRST)
            {
                if (m_curGround != null)
                {
                    // Before the polygon is committed, the ground takes the scene's current floor
                    // height.
                    m_curGround.N_Floorheight = m_scene.m_floorheigth;
                    m_curGround.Y_isAdd = false;
                    // Polygons with fewer than three vertices are dropped. A clone, not
                    // m_curGround itself, is added to the scene because the field is nulled right
                    // after.
                    if (m_curGround.Points.Count >= 3)
                    {
                        m_scene.addObjectBack(m_curGround.clone(), false);
                    }

                    m_curGround = null;
                    m_scene.ResetTempObject();
                }

                // After drawing ends, the angle display is switched off and the scene is told the
                // operation has finished.
                this.m_scene.New_SetAngle(false);
                m_opstate = GroundOp.G_CREAT_NO;
                m_scene.finshEnd();
                redraw();
            }

        }

        public override void OnBeginOp()
        {
        }

        public override void OnFinshOp()
        {
        }

        public override void InitUI()
        {
        }

        /// <summary>
        /// Asks the current house style for its colour styles when one exists, then returns a new
        /// Ground with a fixed name.
        /// </summary>
        public override DrawObject instanceobject()
        {
            HouseStyle curstyle = this.m_scene.getcurHouseStyle();
            if (curstyle != null)
                curstyle.getColorStyles();

            return new Ground(this.m_scene, "客厅");
        }

        public void redraw()
        {
            if (this.m_scene != null)
            {
                this.m_scene.draw();
            }

        }


        /// <summary>
        /// Expects info as "map!k=v,k=v,...". Part 0 is the image passed to New_LoadImg. Part 1 is
        /// a comma list whose PartsSpecs and PartsNumber values are extracted by Get_SplicString.
        /// An empty string does nothing.
        /// </summary>
        public override void New_DropObject(string info)
        {
            if (info != "")
            {
                string[] Infomations = info.Split(new char[] { '!' });
                string m_ThreeDimensionsMap = Infomations[0];
                string PartsMessages_Info = Infomations[1];
                string[] PartsMessages = PartsMessages_Info.Split(new char[] { ',' });
                string PartsSpecs_Info = "";                
                string PartsNumber_Info = "";
                CXML_XMLHelper.XMLHelper.Get_SplicString(PartsMessages, "PartsSpecs", '=', ref PartsSpecs_Info);
                CXML_XMLHelper.XMLHelper.Get_SplicString(PartsMessages, "PartsNumber", '=', ref PartsNumber_Info);

                // The temporary ground only carries the image. Its text and area display are
                // switched off, and it stays out of the scene until a mouse-up applies it to a
                // floor.
                m_curGround = new Ground(m_scene, "客厅");
                m_curGround.isRoomGround = false;
                
                m_curGround.isShowText = false;
                m_curGround.m_bShowAreal = false;
                m_curGround.Y_isAdd = false;
                m_curGround.pid3d = PartsNumber_Info;
                m_curGround.n_info = PartsMessages_Info;
                // PartsSpecs is "width*height". Each part that is zero or negative falls back to
                // 600. For example, "800*0" gives a size of 800x600.
                string[] Message_PartsSpecs = PartsSpecs_Info.Split(new char[] { '*' });               
                if (Message_PartsSpecs.Length > 1)
                {                   
                    int imageWidth = int.Parse(Message_PartsSpecs[0]);
                    if (imageWidth <= 0)
                    {
                        imageWidth = 600;
                    }
                    int imageheight = int.Parse(Message_PartsSpecs[1]);
                    if (imageheight <= 0)
                    {
                        imageheight = 600;
                    }
                    m_curGround.imgsize = new System.Drawing.Size(imageWidth, imageheight);
                }
                else
                {
                    // Without a '*', the size defaults to 600x600 only when the spec has at most
                    // one character. A longer spec with no '*' leaves imgsize as the Ground
                    // constructor set it.
                    if (PartsSpecs_Info.Length <= 1)
                    {
                        m_curGround.imgsize = new System.Drawing.Size(600, 600);
                    }
                }



                m_curGround.New_LoadImg(m_ThreeDimensionsMap);
                m_curGround.SetShowImg(true);

                // G_SET_MAP makes mousemove drag this ground with the cursor until a mouse-up
                // applies the image.
                m_opstate = GroundOp.G_SET_MAP;
                this.m_scene.ResetTempObject();
                this.m_scene.AddTempObject(m_curGround);


            }
        }

        public override void mousemove(object sender, System.Drawing.Point e, MOUSE_TYPE ty)
        {           
        }
        /// <summary>
        /// Ends a drop. The floor hit within 50 units of the dragged ground's centre takes its
        /// image, size, part number and info, and data3D is cleared. The temporary ground is then
        /// discarded whether or not a floor was hit.
        /// </summary>
        public override void New_MouseUp_DropObj(PointH downPT)
        {            
            if (m_opstate == GroundOp.G_SET_MAP)
            {
                PointH centerpt = m_curGround.Center;

                var hitobj = m_scene.isHit(centerpt, 50, true);
                if (hitobj != null && hitobj.m_hitobject != null)
                {
                    if(hitobj.m_hitobject.ClassName == "floor")
                    {
                        Ground curground = (Ground)hitobj.m_hitobject;
                        curground.gimg = m_curGround.gimg;
                        curground.imgsize = m_curGround.imgsize;
                        curground.pid3d = m_curGround.pid3d;
                        curground.n_info = m_curGround.n_info;
                        curground.data3D = "";
                    }
                }

                m_scene.ResetTempObject();
                
                m_opstate = GroundOp.G_CREAT_NO;
                m_curGround = null;
                redraw();
            }
        }

        /// <summary>
        /// Same drop completion as New_MouseUp_DropObj for a left-button release in G_SET_MAP,
        /// except that data3D on the target floor is not changed.
        /// </summary>
        public override void mouseup(object sender, System.Drawing.Point e, MOUSE_TYPE ty)
        {
            if (ty == MOUSE_TYPE.LBUTTONDOWN)
            {
                if (m_opstate == GroundOp.G_SET_MAP)
                {
                    PointH centerpt = m_curGround.Center;

                    var hitobj = m_scene.isHit(centerpt, 50, true);
                    if (hitobj != null && hitobj.m_hitobject != null)
                    {
                        if (hitobj.m_hitobject.ClassName == "floor")
                        {
                            Ground curground = (Ground)hitobj.m_hitobject;
                            curground.gimg = m_curGround.gimg;
                            curground.imgsize = m_curGround.imgsize;
                            curground.pid3d = m_curGround.pid3d;
                            curground.n_info = m_curGround.n_info;
                        }
                    }

                    m_scene.ResetTempObject();

                    m_opstate = GroundOp.G_CREAT_NO;
                    m_curGround = null;
                    redraw();
                }
            }
        }

        /// <summary>
        /// Drives every mode by cursor position. It handles snapping while drawing, dragging a
        /// dropped image, moving a vertex, moving the whole polygon, and moving the label.
        /// </summary>
        public override void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH curpt = new PointH(x, y);
            if (m_opstate == GroundOp.G_CREAT_FIRST || m_opstate == GroundOp.G_CREAT_NEXT)
            {
                if (m_curGround != null)
                {
                    // Snaps the cursor to nearby wall sides within 100 units. The snapped point is
                    // stored as YF_AddFirstPoint, which the next left click in mousedown adds as a
                    // vertex.
                    PointH catchPT = m_scene.getcurhouse().New_CatchWall_SidePoint(m_curGround.Points, curpt , null, 100d);

                    // Skipping when the snap equals the stored point avoids a redraw and refocus
                    // for every mouse event that lands on the same snap.
                    if (catchPT != null && m_scene.YF_AddFirstPoint != catchPT)
                    {
                        // Focusing the draw panel keeps keystrokes going to the scene, so digit
                        // keys reach New_KeyDown and can open the length box.
                        m_scene.m_drawpanel.Focus();

                        m_curGround.SetLastPoint(catchPT);

                        m_scene.YF_AddFirstPoint = catchPT;
                        m_scene.New_SetAngle(m_curGround.Points, catchPT);

                        redraw();
                    }
                }
            }

            else if (m_opstate == GroundOp.G_SET_MAP)
            {
                if (m_curGround != null)
                {
                    m_curGround.Move(curpt);
                    redraw();
                }
            }
            else if (m_opstate == GroundOp.G_Move_Point)
            {
                // Ignores events that report the same position as the previous move, so no snap or
                // update runs for them.
                if (curpt == YYF_Mouse_DownPoint)
                {
                    return;
                }

                // The ground is reread from the hit info that mousedown stored in the scene. A
                // locked ground cannot have its vertices moved.
                Hitinfo ghit = m_scene.m_HItInfo_YYF;
                m_curGround = (Ground)ghit.m_hitobject;

                if (m_curGround == null || m_curGround.GetIsLock())
                {
                    return;
                }

                // Snaps with a 60-unit tolerance. YYF_Cur_Point is passed so the moving vertex
                // itself is not a snap target.
                PointH catchPT = m_scene.getcurhouse().New_CatchWall_SidePoint(m_curGround.Points, curpt , YYF_Cur_Point, 60d);
                UpPoint(YYF_Cur_Point, catchPT);
                YYF_Mouse_DownPoint = catchPT;
            }
            else if (m_opstate == GroundOp.G_Move_Body)
            {
                // Room floors and locked grounds are not moved as a body.
                if (m_curGround == null || m_curGround.isRoomGround)
                {
                    return;
                }

                if (m_curGround == null || m_curGround.GetIsLock())
                {
                    return;
                }
                {
                    // Incremental move. For example, with the last position at (100,100) and the
                    // cursor at (130,90), the body shifts by (30,-10), and (130,90) becomes the
                    // new reference.
                    float x_dis = curpt.X - YYF_Mouse_DownPoint.X;
                    float y_dis = curpt.Y - YYF_Mouse_DownPoint.Y;
                    PointH dis = new PointH(x_dis, y_dis);
                    m_curGround.New_MoveBody(dis);

                    m_scene.YYF_AddShowGrandPoints(m_curGround.Points);
                    m_scene.draw();
                    YYF_Mouse_DownPoint = curpt;
                }
            }
            else if (m_opstate == GroundOp.G_Move_String)
            {
                if (YYF_Mouse_DownPoint == curpt)
                {
                    return;
                }

                // Drags the label by the same incremental delta that the body move uses, then
                // stores the new label position through New_SetTxtPT.
                PointH cur_textpt = m_curGround.TextPos;
                float x_dis = curpt.X - YYF_Mouse_DownPoint.X;
                float y_dis = curpt.Y - YYF_Mouse_DownPoint.Y;
                PointH newtextpt = new PointH(cur_textpt.X + x_dis, cur_textpt.Y + y_dis);
                m_curGround.New_SetTxtPT(newtextpt, true);
                YYF_Mouse_DownPoint = curpt;
                m_scene.draw();
            }
        }
        /// <summary>
        /// Axis snap against the ground's own vertices within 150 units. For example, a cursor at
        /// (1120,500) with a vertex at (1000,2000) snaps X to 1000 but keeps Y=500, because 1500
        /// exceeds 150. The loop stops once both axes have a nonzero match, and the matched values
        /// become the scene's XLine and YLine guides.
        /// </summary>
        private PointH CatchPoint(PointH cur)
        {
            PointH catchPT = new PointH(cur.X, cur.Y);
            float find_x_increase = 0;
            float find_y_increase = 0;

            foreach (PointH pt in m_curGround.Points)
            {
                if (pt.X - 150 <= catchPT.X && pt.X + 150 >= catchPT.X)
                {
                    catchPT.X = pt.X;
                    find_x_increase = pt.X;
                }

                if (pt.Y - 150 <= catchPT.Y && pt.Y + 150 >= catchPT.Y)
                {
                    catchPT.Y = pt.Y;
                    find_y_increase = pt.Y;
                }

                if (find_x_increase != 0 && find_y_increase != 0)
                {
                    break;
                }
            }

            m_scene.XLine = find_x_increase;
            m_scene.YLine = find_y_increase;
            return catchPT;
        }

        /// <summary>
        /// Same 150-unit axis snap, but it works on a new list built from the ground's points. The
        /// first entry equal to needremove is taken out, so a dragged vertex never snaps to itself.
        /// </summary>
        private PointH CatchPoint(PointH cur, PointH needremove)
        {
            PointH catchPT = new PointH(cur.X, cur.Y);
            float find_x_increase = 0;
            float find_y_increase = 0;
            List<PointH> needcatch = new List<PointH>();

            m_curGround.Points.ForEach(x =>
                {
                    needcatch.Add(new PointH(x.X, x.Y));
                });
            needcatch.Remove(needremove);

            foreach (PointH pt in needcatch)
            {
                if (pt.X - 150 <= catchPT.X && pt.X + 150 >= catchPT.X)
                {
                    catchPT.X = pt.X;
                    find_x_increase = pt.X;
                }

                if (pt.Y - 150 <= catchPT.Y && pt.Y + 150 >= catchPT.Y)
                {
                    catchPT.Y = pt.Y;
                    find_y_increase = pt.Y;
                }

                if (find_x_increase != 0 && find_y_increase != 0)
                {
                    break;
                }
            }

            m_scene.XLine = find_x_increase;
            m_scene.YLine = find_y_increase;
            return catchPT;
        }
        /// <summary>
        /// A right-button event ends drawing. A left-button event ends any vertex, body or label
        /// drag by returning to G_CREAT_NO. G_SET_MAP is left unchanged here because the drop is
        /// finished by the other mouseup overload or by New_MouseUp_DropObj.
        /// </summary>
        public override void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH curpt = new PointH(x, y);
            if (mousetype == MOUSE_TYPE.RBUTTONDOWN)
            {
                Finish_Create();
            }
            else if (mousetype == MOUSE_TYPE.LBUTTONDOWN)
            {
                if (m_opstate == GroundOp.G_SET_MAP)
                {
                }
                else if (m_opstate == GroundOp.G_Move_Point || m_opstate == GroundOp.G_Move_Body || m_opstate == GroundOp.G_Move_String)
                {
                    m_opstate = GroundOp.G_CREAT_NO;
                }
            }
        }
        /// <summary>
        /// Passes the current ground to the house's New_Set_CengJi_Xia and redraws. Nothing happens
        /// when no ground is selected.
        /// </summary>
        public override void SetCengJi(int i)
        {
            if (m_curGround != null)
            {
                m_scene.getcurhouse().New_Set_CengJi_Xia(m_curGround);
                m_scene.draw();
            }
        }
        public override void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH curpt;
            if (mousetype == MOUSE_TYPE.LBUTTONDOWN)
            {
                curpt = new PointH(x, y);

                Hitinfo hitobj = null;
                switch (m_opstate)
                {
                    // Idle state: hit-tests within 50 units. A miss clears the previous ground's
                    // text line. A hit on anything other than a floor ends the operation. A floor
                    // hit selects that floor and prepares it for editing.
                    case GroundOp.G_CREAT_NO:
                        m_scene.ResetTempObject();
                        
                        hitobj = m_scene.isHit(curpt, 50, true);
                        if (hitobj == null)
                        {
                            if (m_curGround != null)
                                m_curGround.N_ClearTextLine();

                            return;
                        }

                        if (hitobj.m_hitobject.ClassName.ToLower() != "floor")
                        {
                            m_scene.finshEnd();
                            return;
                        }

                        // Stored in the scene because the G_Move_Point branch of mousemove reads
                        // the ground back from this hit info.
                        m_scene.m_HItInfo_YYF = hitobj;
                        m_curGround = (Ground)hitobj.m_hitobject;
                        m_scene.getcurhouse().New_Set_CengJi(m_curGround);
                        m_curGround.New_GetDetailValue();
                        m_scene.YYF_AddShowGrandPoints(m_curGround.Points);

                        if (hitobj.m_hitstate == HIT_STATE.HIT_POINT)
                        {
                            m_opstate = GroundOp.G_Move_Point;


                            // YYF_GetPreviousAndNextPoint returns neighbour, vertex and neighbour
                            // in that order. Index 0 with 1 and index 1 with 2 give the two edges
                            // meeting at the picked vertex, and each edge gets a dimension box.
                            // The boxes are shown only when the ground is not locked.
                            List<PointH> prenextPT = CalTool.YYF_GetPreviousAndNextPoint(m_curGround.Points, hitobj.m_hitpoint);
                            bool isShow = !m_curGround.GetIsLock();
                            CYNENORTextLine.TextLine text1 = m_curGround.N_Set_One_Dim(prenextPT[0], prenextPT[1],
                                new System.Windows.Forms.KeyEventHandler(UpOnePoint), isShow);
                            CYNENORTextLine.TextLine text2 = m_curGround.N_Set_Two_Dim(prenextPT[1], prenextPT[2],
                                new System.Windows.Forms.KeyEventHandler(UpTwoPoint), isShow);
                            // Removing the handler before adding it keeps a single subscription,
                            // even when the same text box is returned on repeated clicks.
                            text1.showtxt.KeyDown -= UpOnePoint;
                            text1.showtxt.KeyDown += UpOnePoint;

                            text2.showtxt.KeyDown -= UpTwoPoint;
                            text2.showtxt.KeyDown += UpTwoPoint;
                            m_scene.AddTempObject(text1);
                            m_scene.AddTempObject(text2);

                            YYF_Mouse_DownPoint = curpt;
                            YYF_Cur_Point = hitobj.m_hitpoint;
                            YYF_Cur_Point_Index = CalTool.Get_Points_Index(m_curGround.Points, YYF_Cur_Point);

                            // Tells the property panel that a vertex, not the body, is selected,
                            // and passes it the vertex's type and radius for editing.
                            m_scene.New_ClickMessage.SelectIsBody = false;
                            m_scene.New_ClickMessage.N_PointType = YYF_Cur_Point.N_Type.ToString(); 
                            m_scene.New_ClickMessage.Y_N_Radius = YYF_Cur_Point.N_Radius;
                        }
                        else if (hitobj.m_hitstate == HIT_STATE.HIT_AREA)
                        {
                            PointH cur_textpt = m_curGround.TextPos;
                            // The label's grab zone is a 1400x1200 box centred on TextPos. For
                            // example, with TextPos at (5000,3000) the zone covers X 4300–5700 and
                            // Y 2400–3600. A click at (5200,3100) falls inside it and drags the
                            // label, while a click outside it moves the body.
                            System.Drawing.RectangleF textRect = new System.Drawing.RectangleF(cur_textpt.X - 700, cur_textpt.Y - 600, 1400, 1200);
                            if (textRect.Contains(new System.Drawing.Point(x, y)))
                            {
                                m_opstate = GroundOp.G_Move_String;
                            }
                            else
                            {
                                m_opstate = GroundOp.G_Move_Body;
                            }
                            YYF_Mouse_DownPoint = hitobj.m_hitpoint;
                        }

                        redraw();

                        break;
                    // The first click of a new polygon creates the ground if none exists. It adds
                    // the last snapped point and switches to G_CREAT_NEXT, where each later click
                    // appends another vertex.
                    case GroundOp.G_CREAT_FIRST:
                        if (m_curGround == null)
                        {
                            m_curGround = (Ground)instanceobject();
                            m_scene.ResetTempObject();
                            m_scene.AddTempObject(m_curGround);
                        }
                        m_curGround.AddPoint(m_scene.YF_AddFirstPoint, true);
                        redraw();
                        m_opstate = GroundOp.G_CREAT_NEXT;
                        break;
                    case GroundOp.G_CREAT_NEXT:
                        if (m_curGround == null)
                        {
                            m_opstate = GroundOp.G_CREAT_NO;
                        }

                        m_curGround.AddPoint(m_scene.YF_AddFirstPoint, true);
                        redraw();
                        break;

                    case GroundOp.G_SET_MAP:
                        break;
                    case GroundOp.G_Move_Point:
                        break;

                }
            }
            else if (mousetype == MOUSE_TYPE.RBUTTONDOWN)
            {
                Finish_Create();
            }
            else if (mousetype == MOUSE_TYPE.MOUSE_MCLICKDOWN)
            {
                curpt = new PointH(x, y);
                N_InsertPoint(curpt);
            }
        }

        /// <summary>
        /// A click within 100 units of a vertex removes that vertex. Otherwise the first edge,
        /// including the closing edge back to the first point, that lies within 100 units gets a
        /// new vertex at the nearest point on it. For example, with vertices A(0,0), B(1000,0),
        /// C(1000,1000) and a click at (500,60), the point lands at distance 60 from edge A–B and
        /// is inserted at index 1.
        /// </summary>
        public void N_InsertPoint(PointH insertPT)
        {
            if (m_curGround != null)
            {
                List<PointH> curPoints = m_curGround.Clone_Points();
                for (int i = 0; i < curPoints.Count; i++)
                {
                    double dis = CalTool.GetLineLength(curPoints[i], insertPT);
                    if (dis < 100)
                    {
                        m_curGround.N_RemovePT(i);
                        m_scene.YYF_AddShowGrandPoints(m_curGround.Points);
                        return;
                    }
                }
                // Appending the first point to the list from Clone_Points makes the last loop pass
                // test the closing edge from the final vertex to the first.
                curPoints.Add(curPoints.First());
                for (int i = 0; i < curPoints.Count - 1; i++)
                {
                    // modyDis starts each edge at 1000 and GetClosePt writes the measured distance
                    // into it through ref. That value is then compared with the 100-unit limit.
                    float modyDis = 1000;
                    PointH modyPT = CalTool.GetClosePt(curPoints[i], curPoints[i + 1], insertPT, false, ref modyDis);
                    if (modyDis <= 100)
                    {
                        m_curGround.N_AddPT(modyPT, i + 1);
                        m_scene.YYF_AddShowGrandPoints(m_curGround.Points);
                        return;
                    }
                }
            }
        }

        public override void OnkeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.ShiftKey)
            {

            }
        }

        /// <summary>
        /// When Enter is pressed in the drawing length box, the edge is fixed at the typed length.
        /// Values that are not numbers, or that fall outside the open range 10 to 200000, are
        /// ignored.
        /// </summary>
        private void showtxt_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                if (m_curGround != null)
                {
                    try
                    {
                        System.Windows.Forms.TextBox txt = (System.Windows.Forms.TextBox)sender;
                        float length = 0;
                        bool isNumber = float.TryParse(txt.Text, out length);
                        if (!isNumber || length <= 10 || length >= 200000)
                        {
                            return;
                        }
                        PointH prePT = m_curGround.Points.Last();
                        PointH curPT = m_curGround.GetLastPoint();
                        // The direction runs from Points.Last() toward GetLastPoint(), and the new
                        // vertex lies the typed length along it with the Y offset negated. For
                        // example, a length of 3000 at angle 0 places it 3000 units along +X from
                        // the previous vertex.
                        float angle = (float)CalTool.GetLineAngle(prePT, curPT);
                        float xdis = length * (float)Math.Cos(angle);
                        float ydis = -length * (float)Math.Sin(angle);
                        PointH newpt = new PointH(prePT.X + xdis, prePT.Y + ydis);

                        m_curGround.AddPoint(newpt, true);
                        // The box is hidden and flagged off again after the vertex is added.
                        // New_KeyDown sets these flags once more on the next digit key.
                        m_curGround.m_textlineOne.showtxt.Visible = false;
                        m_curGround.m_textlineOne.m_IsAddTxtLine = false;
                        m_curGround.m_textlineOne.New_TxtBox_ShowMyContext = false;
                        redraw();
                    }
                    catch (System.Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("请输入合法数值");
                    }
                }
            }
        }

        /// <summary>
        /// When Enter is pressed in the first dimension box, the edited vertex is placed the typed
        /// distance from its previous neighbour, along the line from that neighbour to the vertex.
        /// Text that cannot be converted raises an exception, which shows an error message box.
        /// </summary>
        private void UpOnePoint(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                if (m_curGround != null)
                {
                    try
                    {
                        List<PointH> prenextPT = CalTool.YYF_GetPreviousAndNextPoint(m_curGround.Points, YYF_Cur_Point);

                        if (prenextPT.Count == 3)
                        {
                            PointH prePT = prenextPT[0];
                            PointH nextPT = prenextPT[1];

                            System.Windows.Forms.TextBox txt = (System.Windows.Forms.TextBox)sender;
                            float length = Convert.ToSingle(txt.Text);

                            float angle = (float)CalTool.GetLineAngle(prePT, nextPT);
                            float xdis = length * (float)Math.Cos(angle);
                            float ydis = -length * (float)Math.Sin(angle);
                            PointH newpt = new PointH(prePT.X + xdis, prePT.Y + ydis);
                            UpPoint(YYF_Cur_Point, newpt);
                        }
                    }
                    catch (System.Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("请输入合法数值");
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of UpOnePoint for the second dimension box. It measures the typed length from the
        /// next neighbour (index 2) toward the edited vertex.
        /// </summary>
        private void UpTwoPoint(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                if (m_curGround != null)
                {
                    try
                    {
                        List<PointH> prenextPT = CalTool.YYF_GetPreviousAndNextPoint(m_curGround.Points, YYF_Cur_Point);
                        if (prenextPT.Count == 3)
                        {

                            System.Windows.Forms.TextBox txt = (System.Windows.Forms.TextBox)sender;
                            float length = Convert.ToSingle(txt.Text);

                            PointH prePT = prenextPT[2];
                            PointH nextPT = prenextPT[1];

                            float angle = (float)CalTool.GetLineAngle(prePT, nextPT);
                            float xdis = length * (float)Math.Cos(angle);
                            float ydis = -length * (float)Math.Sin(angle);
                            PointH newpt = new PointH(prePT.X + xdis, prePT.Y + ydis);
                            UpPoint(YYF_Cur_Point, newpt);
                        }
                    }
                    catch (System.Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("请输入合法数值");
                    }
                }
            }
        }

        /// <summary>
        /// Applies a vertex move and then refreshes the shown grip points and both dimension lines.
        /// The dimension lines are rebuilt hidden.
        /// </summary>
        private void UpPoint(PointH CurPT, PointH newPT)
        {
            List<PointH> prenextPT = CalTool.YYF_GetPreviousAndNextPoint(m_curGround.Points, CurPT);
            if (prenextPT.Count == 3)
            {
                // For an arc vertex, a target within 200 units of the chord between its neighbours
                // is replaced by the point Get_PointMovePoint(centerPT, newPT, 200) returns. newPT
                // is changed in place, so the caller's object changes too.
                if (prenextPT[1].N_Type == PointHType.ARC_POINT)
                {
                    PointH centerPT = CalTool.GetClosePt(prenextPT[0], prenextPT[2], newPT, true);
                    double centerDis = CalTool.GetLineLength(centerPT, newPT);
                    if (centerDis <= 200)
                    {
                        PointH newnewPT = CalTool.Get_PointMovePoint(centerPT, newPT, 200);
                        newPT.X = newnewPT.X;
                        newPT.Y = newnewPT.Y;
                    }
                }
            }

            bool isUp = m_curGround.UpPoint(CurPT, newPT, YYF_Cur_Point_Index);
            if (isUp)
            {
                m_scene.YYF_AddShowGrandPoints(m_curGround.Points);

                // The neighbours are looked up again by the new position, because the vertex no
                // longer matches its old coordinates.
                List<PointH> UP_prenextPT = CalTool.YYF_GetPreviousAndNextPoint(m_curGround.Points, newPT);

                m_curGround.N_Set_One_Dim(UP_prenextPT[0], UP_prenextPT[1],
                        new System.Windows.Forms.KeyEventHandler(UpOnePoint), false);
                m_curGround.N_Set_Two_Dim(UP_prenextPT[1], UP_prenextPT[2],
                    new System.Windows.Forms.KeyEventHandler(UpTwoPoint), false);
                YYF_Cur_Point = newPT;
                redraw();
            }
        }

        /// <summary>
        /// Writes property-panel values back to the selected ground. When the body is selected it
        /// takes area, type, thickness and elevation. When a vertex is selected it takes point type
        /// and radius. A close request (isClose) changes nothing.
        /// </summary>
        public override void New_UpObjValue(bool isClose)
        {
            if (isClose)
            {

            }
            else if (m_curGround != null)
            {
                if (m_scene.New_ClickMessage.SelectIsBody)
                {
                    m_curGround.areal = m_scene.New_ClickMessage.Ground_Area;
                    m_curGround.iscalareal = m_scene.New_ClickMessage.Ground_CalArea;
                    m_curGround.m_bShowAreal = m_scene.New_ClickMessage.Ground_ShowArea;
                    m_curGround.m_groundType = m_scene.New_ClickMessage.Ground_Type;

                    m_curGround.thickness = m_scene.New_ClickMessage.Y_N_Gao;
                    m_curGround.elev = m_scene.New_ClickMessage.Y_N_Z;

                    if (m_curGround.m_room != null)
                    {
                        // A room height different from the floor's stored height turns off
                        // automatic height calculation. The new height is then copied to the floor
                        // and to every wall of the room, keeping walls and floor equal.
                        if (m_curGround.N_Floorheight != m_scene.New_ClickMessage.N_Roomheight)
                        {
                            m_curGround.N_AutoCalFloorheight = false;
                            m_curGround.N_Floorheight = m_scene.New_ClickMessage.N_Roomheight;
                            List<Wall> listwalls = m_curGround.m_room.getwalls();
                            foreach (Wall oneWall in listwalls)
                            {
                                oneWall.wallheight = m_scene.New_ClickMessage.N_Roomheight;
                            }
                        }
                    }


                }
                else
                {
                    if (YYF_Cur_Point != null)
                    {
                        New_UpObjValue_PointType(YYF_Cur_Point, m_scene.New_ClickMessage.N_PointType, m_scene.New_ClickMessage.Y_N_Radius);
                        m_scene.draw();
                    }
                }
            }
        }

        /// <summary>
        /// If type does not name a PointHType value, TryParse writes the enum's default value. Only
        /// the first point equal to upPT is changed. N_SetPointsIsArc then runs over the whole
        /// point list.
        /// </summary>
        public void New_UpObjValue_PointType(PointH upPT, string type, float radius)
        {

            PointHType Outtype = PointHType.LINE_POINT;
            Enum.TryParse(type, out Outtype);
            foreach (PointH pt in m_curGround.Points)
            {
                if(pt == upPT)
                {                
                    pt.N_Type = Outtype;
                    pt.N_Radius = radius;
                    break;
                }
            }

            Helper_DrawGraph.N_SetPointsIsArc(m_curGround.Points);

        }

        /// <summary>
        /// A numeric key opens the ground's length text box with that digit as its initial text and
        /// hooks showtxt_KeyDown, so Enter places the next vertex at the typed length. The key name
        /// is lowercased, so any casing of "Escape" ends drawing.
        /// </summary>
        public override void New_KeyDown(string keydown)
        {
            keydown = keydown.ToLower();
            int number = 0;
            bool isNumber = Int32.TryParse(keydown, out number);
            if (isNumber && m_curGround != null && m_curGround.m_textlineOne != null)
            {
                m_curGround.m_textlineOne.showtxt.Visible = true;
                m_curGround.m_textlineOne.m_IsAddTxtLine = true;
                m_curGround.m_textlineOne.showtxt.KeyDown -= showtxt_KeyDown;
                m_curGround.m_textlineOne.showtxt.KeyDown += showtxt_KeyDown;
                m_curGround.m_textlineOne.New_TxtBox_ShowMyContext = true;
                m_curGround.m_textlineOne.New_TxtBoxContext = keydown;
                redraw();
                m_curGround.m_textlineOne.showtxt.Focus();
            }
            else if (keydown == "escape")
            {
                Finish_Create();
            }
        }

        /// <summary>
        /// Locks or unlocks the current ground. Lock blocks vertex and body drags in mousemove and
        /// hides the dimension boxes in mousedown.
        /// </summary>
        public override void AddLock(bool isadd)
        {
            if (m_curGround != null)
            {
                m_curGround.SetLock(isadd);
            }
        }
    }
}
